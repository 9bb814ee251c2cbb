namespace LeistungApp.Views.MasterPage
{
    /// <summary>
    /// Which reports a list shows: Offene are the open (not submitted) reports.
    /// </summary>
    public enum RapportsType
    {
        Undefined,
        Offene,
        Abgegebene
    }
}
