/*
 * Passes its product name to the base provider and reports its own full code.
 */
namespace StudioLiveUpdate
{
    class InfantiaProvider : StudioProvider
    {
        public InfantiaProvider() : base("Infantia") { }

        public override string ProductFullCode
        {
            get { return "Infantia"; }
        }
    }
}
