/*
 * Holds platform-dependent header row height, cell row height and LSTA button width in static
 * properties, which stay zero until Init runs and sets them.
 */
using System;

using Xamarin.Forms;

namespace LeistungApp.Controllers
{
    public class DeviceManager
    {
        public static int HeaderRowHeight { get; set; }
        public static int CellRowHeight { get; set; }
        public static int LSTAButtonWidth { get; set; }


        public static void Init()
        {
            // Only the exact string "Android" takes the first branch; every other platform, not
            // just iOS, gets the second set of values.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                //Android
                HeaderRowHeight = 33;
                CellRowHeight = 35;
                LSTAButtonWidth = 60;
            }
            else
            {
                //IOS
                HeaderRowHeight = 28;
                CellRowHeight = 28;
                LSTAButtonWidth = 40;
            }
        }
    }
}
