/*
 * The two platforms the app tells apart.
 */
namespace LeistungApp.Models.Device
{
    public enum OSType
    {
        Android,
        iOS
    }
}
