/*
 * Drives the login page, the password reset, the check of the saved login on resume, the logout
 * and the native login fields through the shared Device fixture: it sends text commands and
 * asserts on the text dumps of the screen that come back. Elements are addressed by their number
 * in the dump. On the login page these are fixed (2 user, 3 password, 5 keep-login switch, 6
 * login); elsewhere Device.Number looks them up. Each test sets its own start, a logout through
 * FreshLoginPage or a login through LoginBehindLicence, because the fixture and the app state
 * carry over between tests. Capture redirects Console.Error to collect what the app logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.Widget;
using LeistungApp.Adapters;
using LeistungApp.Controllers.Database;
using LeistungApp.Controllers.UserAuth;
using LeistungApp.Extentions;
using LeistungApp.Raygun;
using LeistungApp.Views.Login;
using Seldenor.FormsKit;
using Seldenor.PasswordAutofill.Core;
using Xamarin.Forms;
using Xunit;
using DroidPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace LeistungApp.Tests
{
    /// <summary>
    /// The xUnit collection gives every class in it the same Device instance and keeps their tests
    /// from running in parallel, so one app state is shared and passed from test to test.
    /// </summary>
    [Collection("device")]
    public class LoginTests
    {
        readonly Device _device;

        /// <summary>
        /// xUnit passes in the collection's shared fixture.
        /// </summary>
        public LoginTests(Device device) => _device = device;

        /// <summary>A fresh login page, as after a logout (which also forgets the saved login).</summary>
        string FreshLoginPage()
        {
            // The logout runs through Do, and the dump taken afterwards is the login page the
            // tests start from.
            _device.Do(() => Device.Get<IUserAuthService>().Logout());
            return _device.Screen();
        }

        /// <summary>
        /// Types into the user (2) and password (3) entries, then taps login (6) with RunUntil
        /// rather than Run, since the login makes a network call (its timing shows in the log of
        /// the last test).
        /// </summary>
        string Login(string user, string password)
        {
            _device.Run("type 2 " + user, "type 3 " + password);
            return _device.RunUntil("tap 6");
        }

        [Fact]
        public void LoginWithOneDomainEndsAtLicenceMessageAndKeepsLogin()
        {
            FreshLoginPage();
            // Turns on switch 5, which keeps the login; the assertion on the next start's dump
            // expects "5 [switch] on".
            _device.Run("toggle 5");

            var screen = Login("hmeier", "Meier2024");
            // Closes the message dialog, so the next step does not start with it open.
            _device.Run("answer OK");

            // The next start's login page shows the saved login.
            _device.Do(() => ViewModelExtensions.SetRootPage(null, new LoginPage(), true));
            var next = _device.Screen();

            Assert.Contains("Der Benutzer hmeier hat keine Berechtigung für diese App.", screen);
            Assert.Contains("2 [entry] hmeier", next);
            // The saved password is masked with one bullet per character: "Meier2024" has 9
            // characters, so 9 bullets.
            Assert.Contains("3 [password] •••••••••", next);
            Assert.Contains("5 [switch] on", next);
        }

        [Fact]
        public void SeveralDomainsGiveAChoice()
        {
            FreshLoginPage();

            var choice = Login("skeller", "Holzbau77");
            // This user has more than one domain, so the login first asks for a choice; answering
            // with the row "KELLER THUN" goes on with that domain and waits for the screen that
            // follows.
            var screen = _device.RunUntil("answer KELLER THUN");
            _device.Run("answer OK");

            Assert.Contains("Domain wählen", choice);
            Assert.Contains("- KELLER THUN", choice);
            Assert.Contains("Der Benutzer skeller hat keine Berechtigung für diese App.", screen);
        }

        [Fact]
        public void WrongPasswordShowsMessageAndShortEntriesKeepLoginDisabled()
        {
            FreshLoginPage();

            // A two-character user name ("hm") leaves the login button disabled, as the dump taken
            // here shows.
            var tooShort = _device.Run("type 2 hm", "type 3 geheim");
            _device.Run("type 2 hmeier", "type 3 falsch");
            var screen = _device.RunUntil("tap 6");
            _device.Run("answer OK");

            Assert.Contains("LOGIN (disabled)", tooShort);
            Assert.Contains("Benutzername oder Passwort falsch!", screen);
        }

        [Fact]
        public void PasswordResetShowsSuccessOrFailure()
        {
            FreshLoginPage();

            // Tap 7 opens the password reset; there entry 2 takes the user and 3 is the reset
            // button. Three characters ("hme") leave it disabled, while "hmeier" enables it.
            var tooShort = _device.Run("tap 7", "type 2 hme");
            _device.Run("type 2 hmeier");
            var success = _device.RunUntil("tap 3");
            _device.Run("answer OK");
            // An address that no account has makes the same reset fail.
            _device.Run("type 2 niemand@example.invalid");
            var failure = _device.RunUntil("tap 3");
            _device.Run("answer OK");
            // Back from the reset page returns to the login page.
            var back = _device.Run("back");

            Assert.Contains("Passwort zurücksetzen (disabled)", tooShort);
            Assert.Contains("Passwort erfolgreich zurückgesetzt.", success);
            Assert.Contains("Passwort zurücksetzen fehlgeschlagen!", failure);
            Assert.Contains("== Login ==", back);
        }

        /// <summary>
        /// The user leaves the app with Home and opens it again; a day later the check of the saved login is
        /// due again and ends in a message.
        /// </summary>
        string Resume(bool aDayLater = true)
        {
            if (aDayLater)
            {
                // Moves the last check 25 hours back, so more than a day has passed and the check
                // runs on opening; with aDayLater false the time from the login stays and no check
                // is due.
                _device.Do(() => Device.Get<ISettingsAdapter>().LastCredentialsCheckUtc = DateTime.UtcNow.AddHours(-25));
            }

            // Home sends the app to the background, which the dump reports before it is opened
            // again.
            Assert.Contains("in the background", _device.Run("home"));
            // After a day, waits until a dialog shows and the text "(...) " has gone; without the
            // check, the first screen after opening is enough.
            return _device.RunUntil("open", s => !aDayLater || s.Contains("-- dialog --") && !s.Contains("(...) "));
        }

        [Fact]
        public void ResumeChecksSavedLoginOnceADayAndLogsOutOnRefusedLicence()
        {
            _device.LoginBehindLicence();

            // Right after the login no check is due yet, so opening again stays behind the login
            // page.
            var early = Resume(aDayLater: false);
            // The 25-hour shift makes the check run; the licence is refused, so the user is logged
            // out and lands on the login page.
            var screen = Resume();
            _device.Run("answer OK");

            Assert.DoesNotContain("== Login ==", early);
            Assert.Contains("== Login ==", screen);
            Assert.Contains("Lizenz ungültig", screen);
            Assert.False(_device.Do(() => Device.Get<IUserAuthService>().IsAuthenticated));
        }

        [Fact]
        public void ResumeWithChangedPasswordLogsOutWithItsReason()
        {
            // The stored master data stay: the domain is known.
            _device.LoginBehindLicence();
            // The second login uses the password "Meier2023"; the resume check that follows ends
            // in the message that user name or password are no longer valid.
            _device.LoginBehindLicence(password: "Meier2023");

            var screen = Resume();
            _device.Run("answer OK");

            Assert.Contains("== Login ==", screen);
            Assert.Contains("Benutzername oder Passwort sind nicht mehr gültig.", screen);
        }

        [Fact]
        public void LogoutInSettingsShowsLoginPage()
        {
            var screen = _device.LoginBehindLicence();
            // Device.Number reads the element number from the current dump, so the test does not
            // depend on where the menu, the settings entry or the logout button sit.
            screen = _device.Run($"tap {Device.Number(screen, "[menu]")}");
            screen = _device.Run($"tap {Device.Number(screen, "Einstellungen")}");

            screen = _device.Run($"tap {Device.Number(screen, "Logout")}");

            Assert.Contains("== Login ==", screen);
            Assert.False(_device.Do(() => Device.Get<IUserAuthService>().IsAuthenticated));
        }

        [Fact]
        public void LoginFieldsOnAndroid()
        {
            FreshLoginPage();
            var (user, password) = _device.Do(() =>
            {
                // The root is a NavigationPage; its current page is the login page that
                // FreshLoginPage left.
                var page = ((NavigationPage)Application.Current.MainPage).CurrentPage;
                return (page.FindByName<ExtendedEntry>("usernameEntry"), page.FindByName<ExtendedEntry>("passwordEntry"));
            });
            // Maps a Forms entry to the Android EditText its renderer created, to check native
            // properties.
            EditText Native(ExtendedEntry entry) => (EditText)DroidPlatform.GetRenderer(entry).View;

            // Tapping the icon of entry 2 clears it, and the dump then shows the placeholder in
            // parentheses.
            var cleared = _device.Run("type 2 hmeier", "tap 2 icon");
            var shown = _device.Run("type 3 Meier2024", "tap 3 icon");
            // The keyboard's action on the user field moves the focus to the password field
            // (Next), and on the password field (Done) the focus leaves it.
            _device.Run("type 2 hmeier", "done 2");
            var nextFocused = _device.Do(() => password.IsFocused);
            _device.Run("done 3");
            // Commit is run inside Capture, so what the password manager adapter logs during it is
            // collected.
            var log = Capture(() => _device.Do(() => Device.Get<IPasswordAutofillAdapter>().Commit()));

            Assert.Contains("2 [entry] (user@beispiel.ch)", cleared);
            // The glyph follows the new state: shown text offers "hide" (eye slashed).
            Assert.Contains("3 [entry] Meier2024 [icon U+F070]", shown);
            Assert.True(nextFocused);
            Assert.False(_device.Do(() => password.IsFocused));
            Assert.True(_device.Do(() => Native(user).Background != null && Native(password).Background != null));
            // The two ImeOptions are Next for the user field and Done for the password field,
            // joined with a space.
            Assert.Equal("Next Done", _device.Do(() => $"{Native(user).ImeOptions} {Native(password).ImeOptions}"));
            // After a granted login the password manager is asked to save the hinted fields.
            Assert.Contains("offers to save: username, password", log);
        }

        [Fact]
        public void ErrorReportsAndNetworkTimingsGoToTheLog()
        {
            _device.LoginBehindLicence();
            // The caller's tag list, checked afterwards to be unchanged.
            var tags = new List<string> { "list tag" };

            var log = Capture(() =>
            {
                Resume();
                _device.Run("answer OK");
                // An UPDATE on a missing table fails inside RunInContext; the report carries the
                // service name and the context "ErrorReports" as tags, as well as "nonfatal".
                _device.Do(() => Device.Get<IDatabaseService>().RunInContext(db => db.Execute("UPDATE KeineTabelle SET x = 1"), "ErrorReports"));
                _device.Run("answer OK");
                // The list overload leaves the caller's tags as they are, an array too.
                var reporter = (RaygunExceptionReporterAdapter)Device.Get<IExceptionReporterAdapter>();
                // Logged twice with the same list: if the reporter added "nonfatal" to the
                // caller's list, the second report would show "nonfatal, nonfatal" and the list
                // would no longer be just "list tag".
                reporter.Log(new InvalidOperationException("list tag"), tags);
                reporter.Log(new InvalidOperationException("list tag"), tags);
                // An array cast to IList has a fixed size and cannot take an added tag; the report
                // still has to carry "nonfatal".
                reporter.Log(new InvalidOperationException("array tag"), (IList<string>)new[] { "array tag" });
            }, "report [array tag");

            Assert.Contains("I/Raygun: timing NetworkCall UserAuthService.Login:", log);
            Assert.Contains("E/Raygun: report [IDatabaseService, ErrorReports, nonfatal]", log);
            Assert.Contains("no such table: KeineTabelle", log);
            Assert.Equal(new[] { "list tag" }, tags);
            Assert.DoesNotContain("nonfatal, nonfatal", log);
            Assert.Contains("E/Raygun: report [array tag, nonfatal]", log);
        }

        /// <summary>What the app writes to the device log (stderr) during the steps, until the awaited text shows.</summary>
        static string Capture(Action steps, string awaited = "")
        {
            var log = new StringWriter();
            var stderr = Console.Error;
            // Synchronized because the app may write to stderr from other threads while the steps
            // run.
            Console.SetError(TextWriter.Synchronized(log));
            try
            {
                steps();
                // Polls at most 50 times with 100 ms sleeps, so it gives up after about 5 seconds
                // and returns what was logged so far.
                for (var i = 0; i < 50 && !log.ToString().Contains(awaited); i++)
                {
                    Thread.Sleep(100);
                }
            }
            finally
            {
                // Put back in finally, so a failing step does not leave stderr pointing at the
                // captured writer.
                Console.SetError(stderr);
            }

            return log.ToString();
        }
    }
}
