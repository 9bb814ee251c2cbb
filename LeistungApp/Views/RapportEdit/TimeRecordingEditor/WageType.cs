namespace LeistungApp.Views.RapportEdit.TimeRecordingEditor
{
    public static class WageType
    {
        /// <summary>
        /// The wage type written when none exists.
        /// </summary>
        public const int Undefined = 0;
    }
}
