/*
 * Holds the one SimpleInjector container that App, UserHelpers and ViewModelLocator use to resolve
 * services and view models. Init registers services and managers as singletons, so every resolve
 * returns one shared instance. View models are registered as transient, so every resolve builds a
 * new one. Init must run once before any GetInstance call: SimpleInjector locks the container on
 * first resolve, so later registration throws, and a second Init would register the same types
 * again and throw.
 */
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.API;
using LeistungApp.Controllers.API.JSON;
using LeistungApp.Controllers.Database;
using LeistungApp.Controllers.Pickers;
using LeistungApp.Controllers.TimeRecording;
using LeistungApp.Controllers.UserAuth;
using LeistungApp.Views.Login;
using LeistungApp.Views.RapportEdit.Pickers;
using LeistungApp.Views.RapportEdit.TimeRecordingEditor;
using LeistungApp.Views.TimeRecording;

using SimpleInjector;

using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms.Internals;

namespace LeistungApp
{
    /// <summary>
    /// Preserve keeps these members from being removed by the Xamarin linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class SeldenorIoC
    {
        /// <summary>
        /// The static constructor creates the container, so Container is non-null even before Init
        /// runs.
        /// </summary>
        static SeldenorIoC()
        {
            Container = new Container();
        }

        /// <summary>
        /// Only the static constructor assigns this, so every caller shares the same container.
        /// </summary>
        public static Container Container { get; private set; }

        /// <summary>
        /// Registration order within Init is free, since SimpleInjector builds constructor
        /// dependencies only at resolve time.
        /// </summary>
        public static void Init()
        {
            Container.Register<IPreferences, PreferencesImplementation>(Lifestyle.Singleton);
            Container.Register<ILocaleAdapter, LocaleAdapter>(Lifestyle.Singleton);
            Container.Register<ISettingsAdapter, SettingsAdapter>(Lifestyle.Singleton);
            Container.Register<IUserAuthService, UserAuthService>(Lifestyle.Singleton);
            Container.Register<IJsonConverterService, JsonConverterService>(Lifestyle.Singleton);
            Container.Register<IHttpClientService, HttpClientService>(Lifestyle.Singleton);
            Container.Register<IDatabaseService, DatabaseService>(Lifestyle.Singleton);
            Container.Register<ITimeRecordingService, TimeRecordingService>(Lifestyle.Singleton);
            Container.Register<IPickerService, PickerService>(Lifestyle.Singleton);
            Container.Register<IRestService, RestService>(Lifestyle.Singleton);
            Container.Register<ILicenseService, LicenseService>(Lifestyle.Singleton);

            // Concrete managers are registered under their own type and resolved by that type, not
            // by an interface.
            Container.Register<MasterDataManager>(Lifestyle.Singleton);
            Container.Register<RapportManager>(Lifestyle.Singleton);

            // Register ViewModels
            Container.Register<TimeRecordingViewModel>(Lifestyle.Transient);

            // Register Pickers ViewModels
            Container.Register<WageTypePickerViewModel>(Lifestyle.Transient);
            // Transient lifestyle gives every resolve a new picker view model with fresh state.
            Container.Register<ContinuousWageTypePickerViewModel>(Lifestyle.Transient);
            
            // Register TimeRecordingEditorPage
            Container.Register<TimeRecordingEditorViewModel>(Lifestyle.Transient);

            // Register Login/PasswordReset
            Container.Register<PasswordResetViewModel>(Lifestyle.Transient);
            // As a transient, each navigation to login that resolves this gets a new
            // LoginViewModel.
            Container.Register<LoginViewModel>(Lifestyle.Transient);
        }
    }
}
