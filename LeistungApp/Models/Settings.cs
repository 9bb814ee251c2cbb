/*
 * Settings read from JSON, where the keys UseZeiten and UseZeitenAfter fill the time recording
 * switch and its optional start date.
 */
using Newtonsoft.Json;
using System;

namespace LeistungApp.Models
{
    public class Settings
    {
        public int AllowRapportingDaysBack { get; set; }

        [JsonProperty("UseZeiten")]
        public bool UseTimeRecording { get; set; }

        [JsonProperty("UseZeitenAfter")]
        public DateTime? UseTimeRecordingAfter { get; set; }
    }
}
