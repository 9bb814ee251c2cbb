using Xamarin.Forms;

namespace LeistungApp.Adapters
{
    public interface IDeviceInfoAdapter
    {
        /// <summary>
        /// Screen edges covered by the system (notch, status bar, home indicator).
        /// </summary>
        Thickness SafeAreaInsets { get; }
    }
}
