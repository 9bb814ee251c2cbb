namespace LeistungApp.Views.MasterPage
{
    /// <summary>
    /// Which reports a list shows. Offene and Eroeffnete both name the open (not submitted) reports.
    /// </summary>
    public enum RapportsType
    {
        Undefined,
        Offene,
        Eroeffnete = Offene,
        Abgegebene
    }
}
