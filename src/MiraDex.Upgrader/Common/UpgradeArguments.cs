/*
 * Turns command-line tokens into upgrade settings: Parse pairs each flag with the token after it,
 * then returns null unless all five required flags are present and the process id is an integer.
 */
using System;
using System.Collections.Generic;

namespace MiraDex.Upgrader.Common;

public class UpgradeArguments
{
    public required string Version { get; set; }
    public required string DownloadUrl { get; set; }
    public required string Output { get; set; }

    public required int MainProcessId { get; set; }

    public required string MainAppProtocol { get; set; }

    public static UpgradeArguments? Parse(string[] args)
    {
        var parsedArgs =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Stopping one short of the end means a flag in the last position has no value and is
        // dropped.
        for (var i = 0; i < args.Length - 1; i++)
        {
            if (!args[i].StartsWith("--"))
            {
                continue;
            }

            // A repeated flag keeps its last value, and the next token is taken even if it starts
            // with "--": "--version --output x" sets version to "--output".
            parsedArgs[args[i]] = args[i + 1];
            i++;
        }

        if (!parsedArgs.TryGetValue("--version", out var version) ||
            !parsedArgs.TryGetValue("--download-url", out var downloadUrl) ||
            !parsedArgs.TryGetValue("--output", out var output) ||
            !parsedArgs.TryGetValue("--main-process-id", out string? mainProcessIdValue) ||
            !parsedArgs.TryGetValue("--main-app-protocol", out var mainAppProtocol))
        {
            return null;
        }

        // Try parse process id.
        if (!int.TryParse(mainProcessIdValue, out var mainProcessId))
        {
            return null;
        }

        return new UpgradeArguments
        {
            Version = version,
            DownloadUrl = downloadUrl,
            Output = output,
            MainProcessId = mainProcessId,
            MainAppProtocol = mainAppProtocol
        };
    }
}
