/*
 * Runs once when the Android process starts. It turns on crash reporting, initializes the platform
 * helpers, and registers the Android implementations of the shared adapters as singletons. It then
 * calls SeldenorIoC.Init and resolves the dialog service, so every registration has to come before
 * those last two calls.
 */
using System;
using Android.App;
using Android.Runtime;
using Acr.UserDialogs;
using Mindscape.Raygun4Net;
using LeistungApp.Adapters;
using LeistungApp.Droid.Adapters;
using LeistungApp.Droid.Adapters.UserDialogs;
using LeistungApp.Raygun;
using Xamarin.Essentials;
using Plugin.CurrentActivity;

namespace LeistungApp.Droid
{
	[Application(
		Debuggable = false,
		AllowBackup = true,
		Label = "@string/app_name",
		Theme = "@style/AppTheme",
		Icon = "@drawable/icon",
		UsesCleartextTraffic = true
		)]
	public class MainApplication : Application
    { 
		/// <summary>
		/// Xamarin.Android needs this handle constructor to build the managed wrapper for the
		/// native application object.
		/// </summary>
		public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer) { }

        public override void OnCreate()
        {
			base.OnCreate();

			// Crash reporting is attached before the rest of setup, so exceptions from later steps
			// can be reported.
			RaygunClient
				.Initialize(RaygunExceptionReporterAdapter.ApiKey)
				.AttachCrashReporting();

			Xamarin.Essentials.Platform.Init(this);
			CrossCurrentActivity.Current.Init(this);

			#region dependency injection registrations

			SeldenorIoC.Container.Register<IAppStorageAdapter, AppStorageAdapter>(SimpleInjector.Lifestyle.Singleton);
			SeldenorIoC.Container.Register<IDeviceInfoAdapter, DeviceInfoAdapter>(SimpleInjector.Lifestyle.Singleton);
			SeldenorIoC.Container.Register<INativeHttpAdapter, NativeHttpAdapter>(SimpleInjector.Lifestyle.Singleton);
			// The activity comes from a delegate on each use rather than being captured once,
			// because the foreground activity changes; Platform.Init above is what keeps
			// CurrentActivity up to date.
			SeldenorIoC.Container.Register<IUserDialogs>(() => new ExtendedUserDialogsImpl(() => Xamarin.Essentials.Platform.CurrentActivity), SimpleInjector.Lifestyle.Singleton);
			SeldenorIoC.Container.Register<IExceptionReporterAdapter, RaygunExceptionReporterAdapter>(SimpleInjector.Lifestyle.Singleton);

			// Raygun Version
			SeldenorIoC.Container.Register<INetworkStatsAdapter, RaygunExceptionReporterAdapter>(SimpleInjector.Lifestyle.Singleton);

			SeldenorIoC.Container.Register<Xamarin.Essentials.Interfaces.IDeviceInfo, Xamarin.Essentials.Implementation.DeviceInfoImplementation>(SimpleInjector.Lifestyle.Singleton);
			SeldenorIoC.Container.Register<Xamarin.Essentials.Interfaces.IAppInfo, Xamarin.Essentials.Implementation.AppInfoImplementation>(SimpleInjector.Lifestyle.Singleton);
			SeldenorIoC.Container.Register<Seldenor.PasswordAutofill.Core.IPasswordAutofillAdapter>(() => new Seldenor.PasswordAutofill.Android.PasswordAutofillAdapter(), SimpleInjector.Lifestyle.Singleton);

			#endregion

			SeldenorIoC.Init();
			// The static UserDialogs.Instance and injected consumers share this single registered
			// object.
			UserDialogs.Instance = SeldenorIoC.Container.GetInstance<IUserDialogs>();
        }
	}
}
