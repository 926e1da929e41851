/*
 * Produces UsbTreeView.xml in the given folder by running an external executable with the /X=
 * switch. Before each run, the executable is rewritten to Constants.UsbTreeViewExecutionPath from
 * a resource embedded in this assembly. If no such resource exists, a copy already on disk is
 * used, and with neither the method returns ExecutionFileNotFound. Success depends only on the
 * output file existing after the process ends.
 */
using System.Reflection;
using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Common;
using MiraDex.UseCases.Windows.PluginInterfaces;

namespace MiraDex.UseCases.Windows.UseCases.USBTree
{
    public class UsbTreeViewUseCase : IUsbTreeViewUseCase
    {
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<UsbTreeViewUseCase> _logger;
        private readonly ISpawnProcess _spawnProcess;

        public UsbTreeViewUseCase(
            ISpawnProcess spawnProcess,
            IFileSystem fileSystem,
            ILogger<UsbTreeViewUseCase> logger)
        {
            _logger = logger;
            _spawnProcess = spawnProcess;
            _fileSystem = fileSystem;
        }

        public async Task<UsbTreeResponse> Collect(string output, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Collect USB Tree View...");

            cancellationToken.ThrowIfCancellationRequested();

            // Extraction must come before the existence check below, which would otherwise report
            // a missing executable on a first run.
            EnsureExecutionExist();

            output = _fileSystem.PathCombine(output, "UsbTreeView.xml");

            _logger.LogInformation("Prepare USB Tree View file " + output);

            _logger.LogInformation("Create USB Tree View file " + output);

            if (!_fileSystem.Exists(Constants.UsbTreeViewExecutionPath))
                return UsbTreeResponse.ExecutionFileNotFound;

            var arguments = "/X=\"" + output + "\"";
            await _spawnProcess.ExecuteBash(Constants.UsbTreeViewExecutionPath, arguments, cancellationToken);

            if (_fileSystem.Exists(output))
            {
                _logger.LogInformation("Collect USB Tree View end!");
                return UsbTreeResponse.Success;
            }

            _logger.LogWarning("USBTree.txt not created");
            return UsbTreeResponse.FileCreatedFailed;
        }

        /// <summary>
        /// The resource name is "&lt;assembly name&gt;.EmbeddedResources.&lt;executable name&gt;".
        /// The whole stream is buffered in memory and written over the target path on every call. A
        /// missing resource is not treated as an error here.
        /// </summary>
        private void EnsureExecutionExist()
        {
            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            var resourceName = assemblyName + ".EmbeddedResources." + Constants.UsbTreeViewExecutionName;
            using var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            if (resourceStream == null)
                return;
            using var memoryStream = new MemoryStream();
            resourceStream.CopyTo(memoryStream);
            _fileSystem.WriteAllBytes(Constants.UsbTreeViewExecutionPath, memoryStream.ToArray());
        }
    }
}
