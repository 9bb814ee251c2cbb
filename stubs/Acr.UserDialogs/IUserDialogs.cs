// Stand-in for the Acr.UserDialogs library (shared part): the dialog contract the app calls and its
// configuration classes. The platform implementation is the Android stand-in's UserDialogsImpl.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        /// <summary>Shows the alert; disposing the result closes it.</summary>
        IDisposable Alert(AlertConfig config);
        IDisposable Alert(string message, string title, string okText);
        /// <summary>Completes when the alert is dismissed.</summary>
        Task AlertAsync(AlertConfig config);
        /// <summary>True when the user chose the OK button.</summary>
        Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText);
        Task<bool> ConfirmAsync(ConfirmConfig config);
        /// <summary>Returns the text of the chosen button (cancel and destructive included).</summary>
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken, params string[] buttons);
        Task<TimePromptResult> TimePromptAsync(TimePromptConfig config);
        /// <summary>Shows a loading dialog, with a cancel button when onCancel is given.</summary>
        IProgressDialog Loading(string title, Action onCancel);
        IProgressDialog Loading();
        /// <summary>Shows the one shared loading dialog, replacing an earlier one.</summary>
        void ShowLoading(string title);
        void HideLoading();
    }

    public interface IProgressDialog
    {
        void Hide();
    }

    public static class UserDialogs
    {
        /// <summary>Set by the platform at start.</summary>
        public static IUserDialogs Instance { get; set; }
    }

    public class AlertConfig
    {
        public static string DefaultOkText { get; set; } = "OK";

        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = DefaultOkText;

        public AlertConfig SetOkText(string text)
        {
            OkText = text;
            return this;
        }

        public AlertConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }

        public ConfirmConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ConfirmConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }

        public ConfirmConfig SetOkText(string text)
        {
            OkText = text;
            return this;
        }

        public ConfirmConfig SetCancelText(string text)
        {
            CancelText = text;
            return this;
        }
    }

    public enum iOSPickerStyle
    {
        Compact
    }

    public class TimePromptConfig
    {
        public string Title { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public TimeSpan SelectedTime { get; set; }
        /// <summary>Only iOS draws it; Android ignores it.</summary>
        public iOSPickerStyle iOSPickerStyle { get; set; }
    }

    public class TimePromptResult
    {
        public TimePromptResult(bool ok, TimeSpan value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }
        public TimeSpan Value { get; }
    }
}
