/*
 * Extends AISUser with the product's user code text and an external record id.
 */
namespace StudioLiveUpdate
{
    class UserStudio:AISUser
    {
        public string Code_Ut { get; set; }

        public int RecIdExt { get; set; }
    }
}
