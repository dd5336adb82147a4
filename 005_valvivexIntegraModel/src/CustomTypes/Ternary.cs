/*
 * A three-state flag with implicit values; Unknown, being 0, is the default.
 */
namespace valvivex.Integra.Model.CustomTypes
{
	public enum Ternary
	{
		Unknown,
		Yes,
		No
	}
}
