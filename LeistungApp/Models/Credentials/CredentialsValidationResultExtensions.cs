/*
 * Decides from a credential check result whether to log out: only InvalidUsernamePassword and
 * InvalidLicense do, and every other value returns false.
 */
using Xamarin.Forms.Internals;

namespace LeistungApp.Models.Credentials
{
    [Preserve(AllMembers = true)]
    public static class CredentialsValidationResultExtensions
    {
        public static bool ShouldLogOut(this CredentialsValidationResult self)
        {
            return self == CredentialsValidationResult.InvalidUsernamePassword || self == CredentialsValidationResult.InvalidLicense;
        }
    }
}
