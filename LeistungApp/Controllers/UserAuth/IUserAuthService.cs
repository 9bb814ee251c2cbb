/*
 * Contract for the signed-in user. It sets the user from a LoginItem and validates the saved
 * credentials asynchronously, returning an ApiClientResponse. It also logs out and raises
 * AuthenticationChanged.
 */
using System;
using System.Threading.Tasks;
using LeistungApp.Models;
using LeistungApp.Models.API;
using LeistungApp.Models.Credentials;
using QuareVio.Login;

namespace LeistungApp.Controllers.UserAuth
{
    public interface IUserAuthService
    {
        event EventHandler<AuthenticationEventArgs> AuthenticationChanged;

        User CurrentUser { get; }

        bool IsAuthenticated { get; }

        void SetCurrentUser(LoginItem login);

        Task<ApiClientResponse<CredentialsValidationResult, string>> ValidateSavedCredentialsAsync();

        void Logout();
    }
}
