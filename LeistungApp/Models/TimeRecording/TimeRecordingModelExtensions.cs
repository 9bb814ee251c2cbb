/*
 * Stored entries with WageTypeGroup 5 count as pauses.
 */
namespace LeistungApp.Models.TimeRecording
{
    public static class TimeRecordingModelExtensions
    {
        public static bool IsPause(this TimeRecordingModel self)
        {
            return self.WageTypeGroup == 5;
        }
    }
}
