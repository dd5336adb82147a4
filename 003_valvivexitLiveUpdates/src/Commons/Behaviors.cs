/*
 * String constants for update behavior values: a mandatory user-interface mode and the overwrite
 * policies always and once.
 */
namespace valvivex.it.LiveUpdates.Commons
{
    public static class Behaviors
    {
        public static class UserInterfaceBehavior
        {
            public readonly static string Mandatory = "mandatory";
        }
        public static class Overwrite
        {
            public readonly static string always = "always";
            public readonly static string once = "once";
        }
    }
}
