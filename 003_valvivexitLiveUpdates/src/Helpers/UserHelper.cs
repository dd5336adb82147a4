/*
 * Returns the part of a user ID after its last colon, or the whole ID: "a:b:c" gives "c".
 */
using System;
using System.Linq;

namespace valvivex.it.LiveUpdates.Helpers
{
    public static class UserHelper
    {
        public static string GetValue(string userID)
        {
            if (userID.Contains(':'))
            {
                return userID.Split(':').LastOrDefault();
            }
            return userID;
        }
    }
}
