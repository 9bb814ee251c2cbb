/*
 * Converts a stored employee time span into the JSON shape sent to the web service, reducing start
 * and end to time-of-day values and deriving the amount in hours.
 */
using LeistungApp.Models.TimeRecording;
using Newtonsoft.Json;
using System;
using LeistungApp.Extentions;

namespace LeistungApp.Models.WebService
{
    public sealed class TimeRecordingDetailModel
    {
        [JsonProperty("LSTA")]
        public int WageTypeLsta { get; private set; }

        [JsonProperty("LSTA_GROUP")]
        public int WageTypeGroup { get; private set; }

        [JsonProperty("INRPERS")]
        public int EmployeeInr { get; private set; }

        [JsonProperty("ZEIT_VON")]
        public TimeSpan Start { get; private set; }

        [JsonProperty("ZEIT_BIS")]
        public TimeSpan End { get; private set; }

        [JsonProperty("MENGE")]
        public double Amount { get; private set; }

        /// <summary>
        /// Throws when the model or either of its times is missing, so every instance has both
        /// times set.
        /// </summary>
        public TimeRecordingDetailModel(TimeRecordingEmployeeDetailModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (!model.Start.HasValue)
            {
                throw new ArgumentException("Start cannot be null");
            }

            if (!model.End.HasValue)
            {
                throw new ArgumentException("End cannot be null");
            }

            WageTypeLsta = model.WageType;
            WageTypeGroup = model.WageTypeGroup;
            EmployeeInr = model.EmployeeInr;
            Start = model.Start.Value.GetTimeOfDayWithoutSecond();
            End = model.End.Value.GetTimeOfDayWithoutSecond();
            // Amount is the difference in hours between the two time-of-day values: 07:30 to 12:00
            // gives 4.5, while an end before the start, such as 22:00 to 06:00, gives -16.
            Amount = (End - Start).TotalHours;
        }
    }
}
