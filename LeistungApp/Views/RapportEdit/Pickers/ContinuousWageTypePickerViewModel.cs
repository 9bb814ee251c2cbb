using LeistungApp.Controllers.Pickers;
using Xamarin.Forms.Internals;

namespace LeistungApp.Views.RapportEdit.Pickers
{
    /// <summary>
    /// The work wage types a running time recording can take.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ContinuousWageTypePickerViewModel : WageTypePickerViewModelBase
    {
        public ContinuousWageTypePickerViewModel(IPickerService pickerService) : base(pickerService.GetContinuousWageTypes())
        {
        }
    }
}
