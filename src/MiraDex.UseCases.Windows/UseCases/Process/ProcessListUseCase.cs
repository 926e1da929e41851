using MiraDex.Core.Plugins.FileSystem;
using MiraDex.Core.Plugins.Logger;
using MiraDex.UseCases.Windows.Models;
using MiraDex.UseCases.Windows.PluginInterfaces;
using System.Text;

namespace MiraDex.UseCases.Windows.UseCases.Process;

public class ProcessListUseCase : IProcessListUseCase
{
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<ProcessListUseCase> _logger;
    private readonly IPerformanceCounter _performanceCounter;
    private readonly IProcessSystem _processSystem;
    private readonly ISystemInformation _systemInformation;
    
    public ProcessListUseCase(ILogger<ProcessListUseCase> logger,
        IFileSystem fileSystem,
        ISystemInformation systemInformation,
        IProcessSystem processSystem,
        IPerformanceCounter performanceCounter)
    {
        _logger = logger;
        _fileSystem = fileSystem;
        _systemInformation = systemInformation;
        _processSystem = processSystem;
        _performanceCounter = performanceCounter;
    }

    public async Task<ProcessListResponse> Collect(string output, CancellationToken cancellationToken = default)
    {
	    _logger.LogInformation("Collect Process List...");
	    cancellationToken.ThrowIfCancellationRequested();

	    // The given output is a directory, and the log is always named Processes.log inside it.
	    output = _fileSystem.PathCombine(output, "Processes.log");

	    StringBuilder stringBuilder = new();
	    dynamic processes = _processSystem.GetProcesses();
	    
	    List<ProcessInfo> processInfos = [];

		// The collection is dynamic, so member lookups such as ProcessName and MainModule are
		// resolved at run time.
		foreach (var p in processes)
	    {
		    cancellationToken.ThrowIfCancellationRequested();

		    ProcessInfo processInfo = new();
		    //Start with the "easy" stuff.
		    //Even Administrators won't be able to access some stuff on some processes (e.g. Carbon Black)
		    //so we can't always have it (even if we run as a service)
		    try
		    {
			    processInfo.Name = p.ProcessName;
			    
			    processInfo.CpuCounter = _performanceCounter.GetValuePerformanceCounter(2, "Process", "% Processor Time", p.ProcessName, true);
			    processInfo.MemCounter = _performanceCounter.GetValuePerformanceCounter(1, "Process", "Private Bytes", p.ProcessName, true);
			    
		    }
		    catch
		    {
			    // A process whose name or counters cannot be read is left out of the report
			    // entirely.
			    continue;
		    }

		    //System Idle won't have any more info
		    //Not all processes will have a Filename, but most of them will.
		    //when we finally get some access denial, we will exit the try block.
		    try
		    {
			    // Access to the main module can be denied even for administrators. When that
			    // happens the process is still listed, with an empty path and version.
			    var mainModule = p.MainModule;
			    if (mainModule != null)//watch out system idle process and other!
			    {
				    processInfo.FilePath = mainModule.FileName;

				    //Apparently some process don't have a FileVersion entry
				    //example: a basic notepad
				    if (mainModule.FileVersionInfo.FileVersion != null)
				    {
					    processInfo.Version = mainModule.FileVersionInfo.FileVersion;
				    }
			    }
		    }

		    catch
		    {
			    //if we got an exception, just never mind.
		    }

		    //Add the ProcessInfo object to the list
		    processInfos.Add(processInfo);
	    }

	    //Sort the list by program name
	    processInfos.Sort(
		    (info1, info2) => string.Compare(info1.Name, info2.Name, StringComparison.Ordinal));

	    // The pause runs once for the whole list, after every counter has been read, so the CPU
	    // values reflect a sampled interval rather than a single instant.
	    await Task.Delay(1000, cancellationToken); //We only need to wait once

	    var numLogicalProcessors = _systemInformation.GetNumLogicalProcessors();
	    foreach (var processInfo in processInfos)
	    {
		    cancellationToken.ThrowIfCancellationRequested();
		    //we have to make our own pass to read the CPUTime
		    string processName = processInfo.Name;
		    // The processor counter sums over all cores, so dividing by the logical processor
		    // count brings it to a 0-100 range. Example: 400 on 8 logical processors gives 50%.
		    long cpuUsage = processInfo.CpuCounter/numLogicalProcessors;
		    // Private Bytes is in bytes and the report shows KB. Example: 2,097,152 bytes becomes
		    // 2048KB.
		    long memUsage = processInfo.MemCounter/1024;
		    string fileVersion = processInfo.Version;
		    string filePath = processInfo.FilePath;

		    var stringBuffer = $"Process: {processName,-30} CPU: {cpuUsage,3}% MEM: {memUsage,10}KB Version: {fileVersion,30} Path: {filePath}";

		    stringBuilder.AppendLine(stringBuffer);
		    
	    }
	    
	    var content = stringBuilder.ToString();
        _fileSystem.CreateFile(output, content);	    

        // The file's presence is checked after writing because that decides whether the result is
        // Success or FileCreatedFailed.
        if (_fileSystem.Exists(output))
        {
	        _logger.LogInformation("Collect Process List end!");
            return ProcessListResponse.Success;
        }
        
        _logger.LogWarning("File was not created properly");
        return ProcessListResponse.FileCreatedFailed;

    }
}
