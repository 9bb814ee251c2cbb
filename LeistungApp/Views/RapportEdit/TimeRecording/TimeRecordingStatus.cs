/*
 * The states a time recording can be in: stopped, started or paused.
 */
namespace LeistungApp.Views.RapportEdit.TimeRecording
{
    public enum TimeRecordingStatus
    {
        Stopped,
        Started,
        Paused
    }
}
