using LeistungApp.Controllers.Pickers;
using Xamarin.Forms.Internals;

namespace LeistungApp.Views.RapportEdit.Pickers
{
    /// <summary>
    /// All wage types a time entry can take: work and pause.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class WageTypePickerViewModel : WageTypePickerViewModelBase
    {
        public WageTypePickerViewModel(IPickerService pickerService) : base(pickerService.GetAllWageTypes())
        {
        }
    }
}
