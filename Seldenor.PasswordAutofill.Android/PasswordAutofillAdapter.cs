/*
 * Lets shared code tell Android's autofill service to commit the current autofill session. It does
 * nothing on systems without the autofill framework.
 */
using System;
using Android.App;
using Android.Views.Autofill;
using Java.Lang;
using Seldenor.PasswordAutofill.Core;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace Seldenor.PasswordAutofill.Android
{
    [Preserve(AllMembers = true)]
    public class PasswordAutofillAdapter : IPasswordAutofillAdapter
    {
        private readonly Func<Activity>? _currentActivity;

        /// <summary>
        /// Uses the injected activity provider first, and falls back to the Xamarin.Essentials
        /// current activity when none was given or it returns null.
        /// </summary>
        public Activity? Activity => _currentActivity?.Invoke() ?? Platform.CurrentActivity;

        public PasswordAutofillAdapter()
        {
        }

        public PasswordAutofillAdapter(Func<Activity>? currentActivity)
        {
            _currentActivity = currentActivity;
        }

        public void Commit()
        {
            if (!ApiHelper.HasAutofillFramework)
            {
                return;
            }

            // Gets the system AutofillManager from the application context. Committing signals
            // that the current autofill context is finished, which can prompt the service to offer
            // saving.
            AutofillManager autofillManager = (AutofillManager)Platform.AppContext.GetSystemService(Class.FromType(typeof(AutofillManager)));
            autofillManager.Commit();
        }
    }
}
