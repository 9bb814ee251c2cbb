/*
 * Carries the signed-in state that UserAuthService reports through AuthenticationChanged on login
 * and logout.
 */
using System;

namespace LeistungApp.Controllers.UserAuth
{
    public class AuthenticationEventArgs : EventArgs
    {
        public bool IsAuthenticated { get; }

        public AuthenticationEventArgs(bool isAuthenticated)
        {
            IsAuthenticated = isAuthenticated;
        }
    }
}
