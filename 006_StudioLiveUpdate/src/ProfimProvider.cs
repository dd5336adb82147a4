/*
 * Passes its product name to the base provider and reports its own full code.
 */
namespace StudioLiveUpdate
{
    class ProfimProvider : StudioProvider
    {
        public ProfimProvider() : base("Profim2000") { }

        public override string ProductFullCode
        {
            get { return "Profim"; }
        }
    }
}
