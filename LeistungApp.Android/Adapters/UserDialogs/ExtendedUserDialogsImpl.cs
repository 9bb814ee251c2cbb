/*
 * A subclass of the Acr.UserDialogs Android implementation that adds nothing of its own and passes
 * the top-activity getter straight to its base.
 */
using System;
using Acr.UserDialogs;
using Android.App;

namespace LeistungApp.Droid.Adapters.UserDialogs
{
    public class ExtendedUserDialogsImpl : UserDialogsImpl
    {
        public ExtendedUserDialogsImpl(Func<Activity> getTopActivity) : base(getTopActivity)
        {
        }
    }
}
