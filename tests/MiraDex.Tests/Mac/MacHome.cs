/*
 * Fills a temporary home with preferences, logs, crash reports, launch agents and a capture
 * library, and provides a small reflection container that builds the real Mac collector use cases
 * to run against it. Collect runs a collection and records every progress report; Stat asks the
 * stat command for a file's own attributes so tests can compare them. Dispose deletes only the Mac
 * temp directory the collectors write, not the home. The collection definition makes the tests
 * sharing this fixture use one instance and run without parallel collections.
 */
using System.Diagnostics;
using System.Reflection;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases;
using MiraDex.Core.UseCases.ZipDirectory;
using MiraDex.Core.WebSocket;
using MiraDex.Plugins.Logger;
using MiraDex.UseCases.MacCatalyst.UseCases;
using Xunit;
using MacFileSystem = MiraDex.Plugins.Collector.MacCatalyst.FileSystem;

namespace MiraDex.Tests.Mac;

/// <summary>
/// The temporary HOME of the test run (TestHome) holding the files the Mac collectors read; these
/// tests run alone (no other collection runs beside them).
/// </summary>
public sealed class MacHome : IDisposable
{
    private const string Pref = "Library/Preferences/";
    private const string AppSupport = "Library/Application Support/";
    private const string GameLibrary = "Movies/Game Capture HD Library/";

    public string Home => TestHome.Path;

    public MacHome()
    {
        // Six preference plists are written. Only CameraHub gets the client identifier keys and a
        // date value; the others get just a name key.
        foreach (var name in new[] { "CameraHub", "GameCaptureHD", "StreamDeck", "Obvoto-Thunderbolt-Dock-Utility", "VideoCapture", "WaveLink" })
        {
            Write($"{Pref}com.obvoto.{name}.plist", Plist(name == "CameraHub"
                ? "<key>client_identifier_camerahub</key><string>abc-123</string><key>client_identifier_camerahub_timestamp</key><date>2024-01-02T03:04:05Z</date><key>client_identifier_system_coefficient</key><string>x</string>"
                : $"<key>name</key><string>{name}</string>"));
        }

        // This file is plain text under a .plist name, not a plist document.
        Write($"{Pref}com.elmetec.ControlCenter.plist", "control center");
        Write("Library/Logs/SparkleUpdateLog.log", "sparkle");
        Write($"{AppSupport}Obvoto/Camera Hub/AppSettings.json", "{\"app\":1}");
        Write($"{AppSupport}Obvoto/Camera Hub/Settings.json", "{\"settings\":1}");
        Write($"{AppSupport}Obvoto/Wave Link/MixerConfiguration.json", "{\"mixer\":1}");
        Write($"{AppSupport}com.obvoto.WaveLink3/config.json", "{\"wl3\":1}");
        Write("Library/Logs/ObvotoCameraHub/old/a.log", "a");
        Write("Library/Logs/VoiceSync/v.log", "v");
        Write("Library/Logs/Other/o.log", "o");
        Write("Library/Containers/com.obvoto.studio/Data/Library/Logs/Obvoto Studio/day/s.log", "s");
        Write("Library/Logs/WaveLinkMacOS/x/w.log", "x_w");
        Write($"{AppSupport}Obvoto/OBS Link/sub/o.txt", "o");
        Write($"{AppSupport}com.obvoto.StreamDeck/Plugins/com.obvoto.x.sdPlugin/logs/p.log", "p");
        Write($"{AppSupport}com.obvoto.StreamDeck/Plugins/com.obvoto.x.sdPlugin/q.txt", "q");
        // Each crash folder gets StreamDeck, coreaudiod and Safari reports, with the coreaudiod
        // one nested in a subfolder.
        foreach (var dir in new[] { "CrashReporter", "DiagnosticReports" })
        {
            Write($"Library/Logs/{dir}/StreamDeck_2024.ips", dir);
            Write($"Library/Logs/{dir}/sub/coreaudiod_1.crash", dir);
            Write($"Library/Logs/{dir}/Safari_2024.ips", dir);
        }

        // One file with plist content and one plain text file sit side by side in LaunchAgents.
        Write("Library/LaunchAgents/com.obvoto.agent.plist", "<plist>\n<dict/>\n</plist>");
        Write("Library/LaunchAgents/readme.txt", "not a plist");
        Write(GameLibrary + "Clip1/info.json", "{\"clip\":1}");
        Write(GameLibrary + "Clip1/video.mp4", "data");
        // Gives the clip the explicit mode rw-r----- so its permissions can be checked.
        File.SetUnixFileMode(Path.Combine(Home, GameLibrary, "Clip1/video.mp4"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.GroupRead);
        // A dot file, which macOS treats as hidden.
        Write(GameLibrary + ".DS_Store", "hidden");
        Write("Elsewhere/target.mp4", "target");
        // A symbolic link inside the library that points outside it, to Elsewhere/target.mp4.
        File.CreateSymbolicLink(Path.Combine(Home, GameLibrary, "Linked.mp4"), Path.Combine(Home, "Elsewhere/target.mp4"));
    }

    /// <summary>
    /// Creates any missing parent folders, then overwrites the file if it already exists.
    /// </summary>
    public void Write(string relativePath, string content)
    {
        var path = Path.Combine(Home, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
    }

    private static string Plist(string body) =>
        $"<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>{body}</dict></plist>";

    /// <summary>Builds T the way the service's container does, from the real Mac plugins and use cases.</summary>
    public static T Make<T>() => (T)Make(typeof(T));

    /// <summary>
    /// Every concrete class in the assemblies of these five types. Interfaces are resolved against
    /// this list.
    /// </summary>
    private static readonly Type[] Types = new[]
        {
            typeof(MacFileSystem), typeof(CollectUseCase), typeof(ZipDirectoryUseCase),
            typeof(MiraDex.Plugins.Zip.Zip), typeof(MiraDex.Plugins.Plist.Plist)
        }
        .SelectMany(x => x.Assembly.GetTypes()).Where(x => x is { IsClass: true, IsAbstract: false }).ToArray();

    private static object Make(Type type)
    {
        // Any ILogger of T is built as a ConsoleLogger with the same type argument.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ILogger<>))
        {
            return Activator.CreateInstance(typeof(ConsoleLogger<>).MakeGenericType(type.GetGenericArguments()))!;
        }

        if (type == typeof(TimeProvider))
        {
            return TimeProvider.System;
        }

        // An interface needs exactly one implementation in Types, and the chosen class exactly one
        // public constructor, or Single throws. Parameters are built recursively, so every
        // dependency is a fresh instance and nothing is shared.
        var implementation = type.IsInterface ? Types.Single(type.IsAssignableFrom) : type;
        var constructor = implementation.GetConstructors().Single();
        return constructor.Invoke(constructor.GetParameters().Select(x => Make(x.ParameterType)).ToArray());
    }

    /// <summary>Runs CollectUseCase.Execute with the states and returns the response and progress.</summary>
    public static async Task<(CollectUseCaseResponse Response, List<ProgressReport<CollectStateEnum>> Reports)> Collect(
        params CollectStateEnum[] states)
    {
        var reports = new List<ProgressReport<CollectStateEnum>>();
        // Sink adds every progress report to the list that is returned with the response.
        var response = await Make<ICollectUseCase>().Execute(states.ToList(), new Sink(reports));
        return (response, reports);
    }

    /// <summary>stat's own view of a path: permissions, group, owner and size, tab-separated.</summary>
    public static string Stat(string path)
    {
        // The format gives symbolic permissions (for example -rw-r-----), the group name, the
        // owner name and the size in bytes.
        var process = Process.Start(new ProcessStartInfo("stat", ["-c", "%A\t%G\t%U\t%s", path]) { RedirectStandardOutput = true })!;
        var output = process.StandardOutput.ReadToEnd().Trim();
        // Output is read to the end before waiting, so a full pipe cannot stall the child process.
        process.WaitForExit();
        return output;
    }

    public void Dispose()
    {
        if (Directory.Exists(Constants.MacTempDirectory))
        {
            // The recursive delete removes everything the collectors left in the temp directory.
            Directory.Delete(Constants.MacTempDirectory, true);
        }
    }

    private sealed class Sink(List<ProgressReport<CollectStateEnum>> reports) : IProgress<ProgressReport<CollectStateEnum>>
    {
        public void Report(ProgressReport<CollectStateEnum> value)
        {
            // Progress may be reported from several threads, so each add is serialised by locking
            // the list itself.
            lock (reports)
            {
                reports.Add(value);
            }
        }
    }
}

/// <summary>
/// Tests marked with this name share one MacHome and never run in parallel with other collections.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class MacHomeCollection : ICollectionFixture<MacHome>
{
    public const string Name = "Mac home";
}
