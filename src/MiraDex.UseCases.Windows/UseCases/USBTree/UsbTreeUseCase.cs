/*
 * Produces USBTree.txt in a given folder. It writes an embedded executable to a fixed path and
 * runs it with save-all arguments. Success is judged only by whether the output file appears
 * afterwards.
 */
using System.Reflection;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Common;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.USBTree;

public class UsbTreeUseCase : IUsbTreeUseCase
{
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<UsbTreeUseCase> _logger;
    private readonly ISpawnProcess _spawnProcess;

    public UsbTreeUseCase(ISpawnProcess spawnProcess, IFileSystem fileSystem, ILogger<UsbTreeUseCase> logger)
    {
        _logger = logger;
        _spawnProcess = spawnProcess;
        _fileSystem = fileSystem;
    }

    public async Task<UsbTreeResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Collect USB Tree...");
        cancellationToken.ThrowIfCancellationRequested();

        // Rewrites the executable on every call when the embedded resource is present. This
        // replaces any copy already at the path.
        EnsureExecutionExist();

        output = _fileSystem.PathCombine(output, "USBTree.txt");
        _logger.LogInformation("Prepare USB Tree file " + output);

        _logger.LogInformation("Create USB Tree file " + output);
        // If there is no resource and no earlier copy on disk, the call returns without running
        // anything.
        if (!_fileSystem.Exists(Constants.UsbTreeExecutionPath))
            return UsbTreeResponse.ExecutionFileNotFound;
        // Quotes are removed so the path can be wrapped in one pair of quotes. For example, C:\a"b
        // becomes C:\ab.
        var usbTreeParameters = "/q /f /saveall:\"" + output.Replace("\"", string.Empty) + "\"";
        await _spawnProcess.ExecuteBash(Constants.UsbTreeExecutionPath, usbTreeParameters, cancellationToken);

        // Success depends only on the file existing, not on the process exit result.
        if (_fileSystem.Exists(output))
        {
            _logger.LogInformation("Collect USB Tree end!");
            return UsbTreeResponse.Success;
        }

        _logger.LogWarning("USBTree.txt not created");
        return UsbTreeResponse.FileCreatedFailed;
    }

    private void EnsureExecutionExist()
    {
        var executingAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
        var resourceName = executingAssemblyName + ".EmbeddedResources." + Constants.UsbTreeExecutionName;
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

        // When the resource is missing, this returns silently and leaves the file system
        // untouched.
        if (stream == null)
            return;
        using var ms = new MemoryStream();
        stream.CopyTo(ms);
        _fileSystem.WriteAllBytes(Constants.UsbTreeExecutionPath, ms.ToArray());
    }
}
