/*
 * Holds the data contract namespace string that the model types' attributes repeat literally.
 */
namespace valvivex.it.AIS.Connector.Model
{
    public static class Consts
    {
        public const string IntegraModelNamespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model";
    }
}
