using LeistungApp.Adapters;
using Xamarin.Forms;

namespace LeistungApp.Droid.Adapters
{
    public class DeviceInfoAdapter : IDeviceInfoAdapter
    {
        /// <summary>
        /// Android lays the app out between the system bars, so nothing of a page is covered.
        /// </summary>
        public Thickness SafeAreaInsets => new Thickness(0);
    }
}
