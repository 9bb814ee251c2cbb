/*
 * Static properties that let XAML bindings fetch view models from SeldenorIoC. Every view model
 * here is registered as transient, so each property read builds a new instance, and two reads give
 * two different objects.
 */
using LeistungApp.Views.Login;
using LeistungApp.Views.RapportEdit.Pickers;
using LeistungApp.Views.RapportEdit.TimeRecordingEditor;
using LeistungApp.Views.TimeRecording;

using Xamarin.Forms.Internals;

namespace LeistungApp
{
    [Preserve(AllMembers = true)]
    public class ViewModelLocator
    {
        public static TimeRecordingViewModel TimeRecordingViewModel => SeldenorIoC.Container.GetInstance<TimeRecordingViewModel>();

        /// <summary>
        /// Both picker properties expose the shared WageTypePickerViewModelBase type while
        /// resolving different concrete view models.
        /// </summary>
        public static WageTypePickerViewModelBase WageTypePickerViewModel => SeldenorIoC.Container.GetInstance<WageTypePickerViewModel>();

        public static WageTypePickerViewModelBase ContinuousWageTypePickerViewModel => SeldenorIoC.Container.GetInstance<ContinuousWageTypePickerViewModel>();

        public static TimeRecordingEditorViewModel TimeRecordingEditorViewModel => SeldenorIoC.Container.GetInstance<TimeRecordingEditorViewModel>();

        public static PasswordResetViewModel PasswordResetViewModel => SeldenorIoC.Container.GetInstance<PasswordResetViewModel>();

        public static LoginViewModel LoginViewModel => SeldenorIoC.Container.GetInstance<LoginViewModel>();
    }
}
