using System.Threading.Tasks;
using LeistungApp.Models;
using QuareVio.Login;

namespace LeistungApp.Controllers.UserAuth
{
    public interface ILicenseService
    {
        /// <summary>
        /// The user's licences, null when the query fails.
        /// </summary>
        Task<SeldenorUserLicense> GetLicenseInfosAsync(LoginItem login);
    }
}
