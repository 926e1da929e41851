/*
 * Starts the desktop app as a single instance, brings up an in-process background service and then
 * runs the Avalonia UI until it closes. Main takes a named mutex, starts the backend thread and
 * polls its local health endpoint, then blocks in the classic desktop lifetime. On Windows it then
 * ends any msinfo32 and dxdiag processes. Sentry is set up only when startup or the UI throws, and
 * it is flushed on every exit path.
 */
using Avalonia;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using MiraDex.BackgroundService;
using Sentry;
using MiraDex.Core;

using MiraDex.Core.Plugins.Logger;


namespace MiraDex.UI.Desktop
{
    public class Program
    {
        private const string ApplicationName = "MiraDex";
        /// <summary>
        /// Falls back to an empty string when the assembly has no version, which leaves a Sentry
        /// release of just "MiraDex@".
        /// </summary>
        private static readonly string ApplicationVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
        /// <summary>
        /// Kept in a static field so the mutex stays reachable, and so stays held, for the whole
        /// run.
        /// </summary>
        private static Mutex mutex = null!;



        [STAThread]
        public static void Main(string[] args)
        {
            try
            {

                mutex = new Mutex(true, ApplicationName, out var createdNew);

                // Another process already owns the named mutex, so this instance exits without
                // starting the backend or UI. Sentry.Flush in the finally block still runs.
                if (!createdNew)
                {
                    return;
                }

                StartBackend(ApplicationName, ApplicationVersion);
                BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

                CleanUp();
            }
            catch (Exception ex)
            {
                // Sentry is set up only here, after a failure has occurred, so exceptions are
                // reported but normal runs are not.
                SentrySdk.Init(options =>
                {
                    options.Dsn = "https://public-key-placeholder@sentry.example/0";
                    options.Debug = Constants.IsDebug;
                    // Set TracesSampleRate to 1.0 to capture 100% of transactions for performance monitoring.
                    options.TracesSampleRate = LoggerConstants.TracesSampleRate;
                    options.ProfilesSampleRate = LoggerConstants.ProfilesSampleRate;
                    options.Environment = LoggerConstants.DevelopmentEnvironment;
                    options.Release = "MiraDex@" + ApplicationVersion;
                    options.AutoSessionTracking = true;
                    options.IsGlobalModeEnabled = true;
                });

                // Sends the three reporter log files and a user id along with the exception.
                SentrySdk.CaptureException(ex, scope =>
                {
                    scope.AddAttachment(LoggerConstants.ReporterLogFilePath1);
                    scope.AddAttachment(LoggerConstants.ReporterLogFilePath2);
                    scope.AddAttachment(LoggerConstants.ReporterLogFilePath3);
                    scope.User.Id = LoggerConstants.UserId;
                });
            }
            finally
            {
                SentrySdk.Flush();
            }
        }

        public static AppBuilder BuildAvaloniaApp()
        {
            // Uses the Avalonia.Svg.Skia types so that their assembly is referenced and loaded
            // before the app is configured.
            GC.KeepAlive(typeof(global::Avalonia.Svg.Skia.SvgImageExtension).Assembly);
            GC.KeepAlive(typeof(global::Avalonia.Svg.Skia.Svg).Assembly);
            return AppBuilder.Configure<App>()
                .UsePlatformDetect()
                .WithInterFont()
                .LogToTrace();
        }

        private static void StartBackend(string applicationName, string applicationVersion)
        {
            // Marked as a background thread, so the backend does not keep the process alive after
            // the UI lifetime returns.
            var thread =
                new Thread(
                    () => BackgroundService.Program.Main(new[] { "--app-name", applicationName, "--version", applicationVersion }))
                {
                    IsBackground = true
                };

            thread.Start();

            var attemptCount = 0;

            // Makes up to three checks, one second apart. Failures and exceptions only count as
            // attempts, and startup goes on whether the backend answered or not.
            while (attemptCount < 3)
            {
                try
                {
                    using var client = new HttpClient();
                    if (client.GetAsync($"http://localhost:26324/health").Result.IsSuccessStatusCode)
                    {
                        break;
                    }
                }
                catch
                {
                }

                attemptCount++;
                Thread.Sleep(1000);
            }

        }

        private static void KillProcesses(Process[] processes)
        {
            foreach (var process in processes)
            {
                process.Kill();
            }
        }

        private static void CleanUp()
        {
            try
            {
                // Errors from finding or killing these processes are only written to the console.
                if (Constants.IsWindows)
                {
                    KillProcesses(Process.GetProcessesByName("msinfo32"));
                    KillProcesses(Process.GetProcessesByName("dxdiag"));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
