using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using LeistungApp;
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.UserAuth;
using LeistungApp.Extentions;
using LeistungApp.Views.MasterPage;
using QuareVio.Login;
using Xunit;

namespace LeistungApp.Tests
{
    /// <summary>
    /// The app, started once per test run as AndroidHost starts it (the container locks after the first
    /// resolve), on a fresh device folder, against stubs/Servers on a free loopback port. Everything the
    /// app does runs on one main thread, as on Android: tests hand their steps to it.
    /// </summary>
    public sealed class Device : IDisposable
    {
        readonly BlockingCollection<Action> _main = new BlockingCollection<Action>();
        readonly HostDevice _host;

        public Device()
        {
            Home = Path.Combine(Path.GetTempPath(), "leistungapp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);

            var port = FreePort();
            var servers = System.Reflection.Assembly.Load("Servers").EntryPoint;
            new Thread(() => servers.Invoke(null, new object[] { new[] { "--port", port.ToString() } })) { IsBackground = true }.Start();
            WaitForPort(port);
            var url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("DEVICE_HOSTS", string.Join(",",
                new[] { "login.example", "authservice.example", "licenseinfo.example", "data.example" }.Select(h => h + "=" + url)));

            new Thread(() => { foreach (var step in _main.GetConsumingEnumerable()) step(); }) { IsBackground = true }.Start();
            _host = Do(HostDevice.Start);
            StartScreen = Screen();
        }

        public string Home { get; }

        /// <summary>The screen right after the start, before any test acts.</summary>
        public string StartScreen { get; }

        /// <summary>Runs a step on the app's main thread and returns its result.</summary>
        public T Do<T>(Func<T> step)
        {
            var done = new TaskCompletionSource<T>();
            _main.Add(() =>
            {
                try { done.SetResult(step()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Do(Action step) => Do(() => { step(); return 0; });

        /// <summary>One line of user input, as typed on the device; returns the screen after it.</summary>
        public string Run(string line) => Do(() => _host.Run(line));

        public string Screen() => Do(() => _host.Screen());

        /// <summary>
        /// Runs the line, then waits as a user does until the screen shows what <paramref name="done"/> looks
        /// for; by default until the app no longer shows it is working (a loading dialog, or a busy
        /// indicator while no dialog asks something). At most a minute.
        /// </summary>
        public string RunUntil(string line, Func<string, bool> done = null)
        {
            done ??= s => !s.Contains("(...) ") && (!s.Contains("[busy]") || s.Contains("-- dialog --"));
            var screen = Run(line);
            for (var clock = Stopwatch.StartNew(); !done(screen) && clock.Elapsed < TimeSpan.FromMinutes(1);)
            {
                screen = Run("wait 0.1");
            }

            return screen;
        }

        /// <summary>Runs each line in turn; returns the last screen.</summary>
        public string Run(params string[] lines) => lines.Aggregate("", (_, line) => Run(line));

        /// <summary>The number a line that contains text has on the screen, e.g. Number(screen, "LOGIN").</summary>
        public static int Number(string screen, string text)
        {
            var line = screen.Split('\n').First(l => l.Contains(text));
            return int.Parse(line.Trim().Split(' ')[0]);
        }

        public static T Get<T>() where T : class => SeldenorIoC.Container.GetInstance<T>();

        /// <summary>
        /// What the login does once the licence is granted (LoginViewModel.OnLoginContinuation): the
        /// licence server stand-in always refuses, so tests of what follows the login begin here.
        /// </summary>
        public string LoginBehindLicence(string user = "hmeier", string password = "Meier2024", string domain = "MEIERBAU", string kundenNr = "40211")
        {
            Do(() =>
            {
                var settings = Get<ISettingsAdapter>();
                var needsToLoadMasterData = settings.Domain != domain;
                settings.Domain = domain;
                var login = new LoginItem
                {
                    Username = user,
                    KundenNr = kundenNr,
                    Domain = domain,
                    SeldenorWebserviceURL = "http://data.example",
                    AppLogin = user,
                    AppPassword = password,
                };
                Get<IUserAuthService>().SetCurrentUser(login);
                Get<IRestService>().SetCurrentUser(Get<IUserAuthService>().CurrentUser);
                var mainPage = new MainPage();
                ViewModelExtensions.SetRootPage(null, mainPage, false);
                mainPage.RefreshMasterDataOnStartUp(needsToLoadMasterData);
            });
            return RunUntil("wait 0.1");
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void WaitForPort(int port)
        {
            for (var i = 0; i < 200; i++)
            {
                try
                {
                    using var client = new TcpClient();
                    client.Connect(IPAddress.Loopback, port);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }

            throw new TimeoutException("stubs/Servers did not start");
        }

        public void Dispose()
        {
            _main.CompleteAdding();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("device")]
    public class DeviceCollection : ICollectionFixture<Device>
    {
    }
}
