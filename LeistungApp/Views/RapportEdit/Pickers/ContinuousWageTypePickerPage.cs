using System;
using Xamarin.Forms.Internals;

namespace LeistungApp.Views.RapportEdit.Pickers
{
    /// <summary>
    /// The wage type picker over the work wage types only.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ContinuousWageTypePickerPage : WageTypePickerPage
    {
        public ContinuousWageTypePickerPage(Action<WageTypeItemViewModel> onSelected)
            : base(ViewModelLocator.ContinuousWageTypePickerViewModel, onSelected)
        {
        }
    }
}
