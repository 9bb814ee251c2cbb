/*
 * Login record fields plus an extension that checks whether the username belongs to the demo
 * account.
 */
using System;

namespace QuareVio.Login
{
    public class LoginItem
    {
        public string Username { get; set; }
        public string KundenNr { get; set; }
        public string Domain { get; set; }
        public string SeldenorWebserviceURL { get; set; }
        public string AppLogin { get; set; }
        public string AppPassword { get; set; }
        public string SeldenorUserGuid { get; set; }
    }

    public static class LoginItemExtensions
    {
        public static bool IsDemoUser(this LoginItem self)
        {
            // Ordinal, case-sensitive comparison with one fixed name; a null Username throws
            // NullReferenceException.
            if (self.Username.Equals("as_demo"))
            {
                return true;
            }
            return false;
        }
    }
}
