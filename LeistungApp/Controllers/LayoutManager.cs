/*
 * Holds a shared light blue colour, built from RGB byte values, as a static field.
 */
using Xamarin.Forms;

namespace LeistungApp.Controllers
{
    public class LayoutManager
    {
        public LayoutManager() { }

        public static Color LightSeldenorBlue = Color.FromRgb(166,215,245);
    }
}
