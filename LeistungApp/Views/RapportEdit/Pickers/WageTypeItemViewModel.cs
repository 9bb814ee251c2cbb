using LeistungApp.Models;
using Xamarin.Forms.Internals;

namespace LeistungApp.Views.RapportEdit.Pickers
{
    /// <summary>
    /// One row of the wage type pickers; the chosen row is handed back with its Lohnart.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class WageTypeItemViewModel
    {
        public Lohnart Model { get; }

        public WageTypeItemViewModel(Lohnart model)
        {
            Model = model;
        }
    }
}
