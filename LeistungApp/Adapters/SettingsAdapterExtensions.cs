using LeistungApp.Models;

namespace LeistungApp.Adapters
{
    public static class SettingsAdapterExtensions
    {
        /// <summary>
        /// Time reporting is on and the report's day is not before the day it starts from.
        /// </summary>
        public static bool IsTimeReporingAvailable(this ISettingsAdapter self, Rapport rapport)
        {
            return self.IsTimeReporingAvailable &&
                   (self.TimeReporingAvailableAfter == null || rapport.DATUM.Date >= self.TimeReporingAvailableAfter.Value.Date);
        }
    }
}
