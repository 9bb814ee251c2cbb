/*
 * Immutable description of a device, holding manufacturer, model and code name, all set once in
 * the constructor.
 */
using System;
using Xamarin.Forms.Internals;

namespace LeistungApp.Models.Device
{
    [Preserve(AllMembers = true)]
    public sealed class DeviceInfo
    {
        public String CodeName { get; }

        public String Manufacturer { get; }

        public String Model { get; }

        /// <summary>
        /// Each null argument throws ArgumentNullException; empty strings are accepted.
        /// </summary>
        public DeviceInfo(String manufacturer, String model, String codeName)
        {
            Manufacturer = manufacturer ?? throw new ArgumentNullException(nameof(manufacturer));
            Model = model ?? throw new ArgumentNullException(nameof(model));
            CodeName = codeName ?? throw new ArgumentNullException(nameof(codeName));
        }
    }
}
