// Stand-in for Acr.UserDialogs on Android (UserDialogsImpl): each alert, confirm, action sheet, time
// prompt and loading state is an Android dialog of the top activity (see Mono.Android's DeviceWindows):
// written to the device log and kept open until the user answers it (DeviceDialogs.Answer) or the app
// hides it. A prompt's task completes only with the user's answer.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Acr.UserDialogs
{
    public class UserDialogsImpl : IUserDialogs
    {
        readonly Func<Activity> _getTopActivity;
        IProgressDialog _loading;

        public UserDialogsImpl(Func<Activity> getTopActivity)
        {
            _getTopActivity = getTopActivity;
        }

        public virtual IDisposable Alert(AlertConfig config) => ShowAlert(config, null);

        public virtual IDisposable Alert(string message, string title, string okText) =>
            Alert(new AlertConfig { Message = message, Title = title, OkText = okText });

        public virtual Task AlertAsync(AlertConfig config)
        {
            var done = new TaskCompletionSource<bool>();
            ShowAlert(config, () => done.TrySetResult(true));
            return done.Task;
        }

        public virtual Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText) =>
            ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText, CancelText = cancelText });

        public virtual Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            var result = new TaskCompletionSource<bool>();
            new AlertDialog.Builder(_getTopActivity())
                .SetTitle(config.Title)
                .SetMessage(config.Message)
                .SetPositiveButton(config.OkText, (s, e) => result.TrySetResult(true))
                .SetNegativeButton(config.CancelText, (s, e) => result.TrySetResult(false))
                .Show();
            return result.Task;
        }

        public virtual Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken, params string[] buttons)
        {
            var result = new TaskCompletionSource<string>();
            var builder = new AlertDialog.Builder(_getTopActivity())
                .SetTitle(title)
                .SetItems(buttons, (s, e) => result.TrySetResult(buttons[e.Which]));
            if (cancel != null)
            {
                builder.SetNegativeButton(cancel, (s, e) => result.TrySetResult(cancel));
            }

            if (destructive != null)
            {
                builder.SetPositiveButton(destructive, (s, e) => result.TrySetResult(destructive));
            }

            var dialog = builder.Show();
            cancelToken?.Register(() =>
            {
                dialog.Dismiss();
                result.TrySetResult(cancel);
            });
            return result.Task;
        }

        public virtual Task<TimePromptResult> TimePromptAsync(TimePromptConfig config)
        {
            var result = new TaskCompletionSource<TimePromptResult>();
            var dialog = new TimePickerDialog(_getTopActivity(),
                                              (s, e) => result.TrySetResult(new TimePromptResult(true, new TimeSpan(e.HourOfDay, e.Minute, 0))),
                                              config.SelectedTime.Hours, config.SelectedTime.Minutes, true);
            dialog.SetTitle(config.Title);
            if (config.OkText != null)
            {
                dialog.SetButton((int)DialogButtonType.Positive, config.OkText, null);
            }

            dialog.SetButton((int)DialogButtonType.Negative, config.CancelText ?? "Abbrechen",
                             (s, e) => result.TrySetResult(new TimePromptResult(false, config.SelectedTime)));
            dialog.Show();
            return result.Task;
        }

        public virtual IProgressDialog Loading(string title, Action onCancel)
        {
            var dialog = new ProgressDialog(_getTopActivity());
            dialog.SetMessage(title);
            if (onCancel != null)
            {
                dialog.SetButton((int)DialogButtonType.Negative, "Abbrechen", (s, e) => onCancel());
            }

            dialog.Show();
            return new DialogHandle(dialog);
        }

        public virtual IProgressDialog Loading() => Loading(null, null);

        public virtual void ShowLoading(string title)
        {
            _loading?.Hide();
            _loading = Loading(title, null);
        }

        public virtual void HideLoading()
        {
            _loading?.Hide();
            _loading = null;
        }

        IDisposable ShowAlert(AlertConfig config, Action onOk)
        {
            var dialog = new AlertDialog.Builder(_getTopActivity())
                .SetTitle(config.Title)
                .SetMessage(config.Message)
                .SetPositiveButton(config.OkText, (s, e) => onOk?.Invoke())
                .Show();
            return new DialogHandle(dialog);
        }

        /// <summary>Hiding or disposing closes the dialog.</summary>
        sealed class DialogHandle : IProgressDialog, IDisposable
        {
            readonly Dialog _dialog;

            public DialogHandle(Dialog dialog)
            {
                _dialog = dialog;
            }

            public void Hide() => _dialog.Dismiss();

            public void Dispose() => _dialog.Dismiss();
        }
    }

    /// <summary>Stand-in only: what the device's user sees of the open dialogs, and their answer.</summary>
    public static class DeviceDialogs
    {
        /// <summary>The text of the open dialogs, or "" when none is open.</summary>
        public static string Describe() => DeviceWindows.Describe();

        /// <summary>
        /// Presses the button or choice whose text equals <paramref name="text"/> (case-insensitive), or
        /// sets a time picker to a "HH:mm" time; false if nothing matched.
        /// </summary>
        public static bool Answer(string text) => DeviceWindows.Press(text);
    }
}
