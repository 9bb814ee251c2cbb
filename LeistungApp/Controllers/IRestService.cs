/*
 * Contract for the server API. It reads the server version and fetches each master-data list
 * (Settings, Projekt, Lohnart, Vorgang, Personal, Material) in a call of its own. It commits a
 * list of Rapport in one call, and SetCurrentUser takes the User for the service.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LeistungApp.Models;
using LeistungApp.Models.WebService;

namespace LeistungApp.Controllers
{
    public interface IRestService
    {
        Task<MySeldenorRestApiVersionResponse> GetServerVersionAsync();

        Task<Settings> RefreshMasterDataSettings();

        Task<List<Projekt>> RefreshMasterDataProjekte();

        Task<List<Lohnart>> RefreshMasterDataLohnarten();

        Task<List<Vorgang>> RefreshMasterDataVorgaenge();

        Task<List<Personal>> RefreshMasterDataPersonal();

        Task<List<Material>> RefreshMasterDataMaterial();

        Task<SeldenorResponse_ImportLeistungRapports> CommitRapports(List<Rapport> rapports);

        void SetCurrentUser(User user);
    }
}
