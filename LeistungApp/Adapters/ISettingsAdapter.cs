using System;

namespace LeistungApp.Adapters
{
    /// <summary>
    /// The app's saved settings; they outlive a restart.
    /// </summary>
    public interface ISettingsAdapter
    {
        string Username { get; set; }

        string Password { get; set; }

        bool RememberLogin { get; set; }

        string Domain { get; set; }

        /// <summary>
        /// Local time of the last master data refresh as text, null before the first.
        /// </summary>
        string LastMasterDataRefresh { get; set; }

        int AllowReporingDaysBack { get; set; }

        bool IsTimeReporingAvailable { get; set; }

        /// <summary>
        /// Time reporting applies to reports of this day and later; null: to all reports.
        /// </summary>
        DateTime? TimeReporingAvailableAfter { get; set; }

        DateTime LastCredentialsCheckUtc { get; set; }

        /// <summary>
        /// Drops every saved setting.
        /// </summary>
        void Flush();
    }
}
