// Stand-in for Melredex32, which gives the user name and password of the practice's Access
// databases. The SQLite stand-in (stubs/OleDb) checks no credentials, so this one supplies none.
internal static class Melredex32
{
    internal static string GetUserName()
    {
        return string.Empty;
    }

    internal static string GetPassword()
    {
        return string.Empty;
    }
}
