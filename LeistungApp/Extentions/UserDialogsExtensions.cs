using System;
using Acr.UserDialogs;
using LeistungApp.Localization;

namespace LeistungApp.Extentions
{
    public static class UserDialogsExtensions
    {
        /// <summary>
        /// Shows an error message; disposing the result closes it.
        /// </summary>
        public static IDisposable ErrorToast(this IUserDialogs self, string message)
        {
            return self.Alert(new AlertConfig { Title = AppResources.Fehler, Message = message });
        }
    }
}
