/*
 * Holds the data-contract XML namespace that the model classes repeat as a literal.
 */
namespace valvivex.Integra
{
    public static class Consts
    {
        public const string IntegraModelNamespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model";
    }
}
