/*
 * Gives static access to the MasterDataManager and RapportManager, asking the SeldenorIoC
 * container on every read, so instance lifetime follows the container's registration.
 */
namespace LeistungApp.Controllers
{
    public class AppManager
    {
        public static MasterDataManager MasterDataManager => SeldenorIoC.Container.GetInstance<MasterDataManager>();
        public static RapportManager RapportManager => SeldenorIoC.Container.GetInstance<RapportManager>();
    }
}
