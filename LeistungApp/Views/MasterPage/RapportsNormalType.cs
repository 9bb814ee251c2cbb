namespace LeistungApp.Views.MasterPage
{
    /// <summary>
    /// Wage type groups (GRUPPE) by kind of report: work reports use group 1.
    /// </summary>
    public static class RapportsNormalType
    {
        public const int Arbeitsrapporte = 1;
    }
}
