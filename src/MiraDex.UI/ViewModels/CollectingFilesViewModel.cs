/*
 * Drives the collection of support files through a hub service on Windows or macOS and tracks its
 * progress for the screen. The constructor builds the platform's groups of collection states,
 * subscribes to the hub's progress reports and restores the two dump checkboxes. CollectFiles
 * flattens those groups into one list, sends it to the hub, and on success stores the returned
 * temp directory in the shared MemoryStorage. CancelCollectFiles sets IsCancelled and tells the
 * hub to stop, so that a CollectFiles call still awaiting the hub drops its result. After a
 * successful run, SaveCollectedFolderStructureLog walks the collected support folder into a tree
 * of models and keeps it in MemoryStorage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.SimpleRouter;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.Exceptions;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Common;
using MiraDex.UI.Models;
using MiraDex.UI.Utils;
using Constants = MiraDex.Core.Constants;

namespace MiraDex.UI.ViewModels;

public partial class CollectingFilesViewModel : ViewModelBase
{
    /// <summary>
    /// Signature of UpdateProgressEvent. Handlers get the hub's report unchanged, but only for
    /// reports whose state is not Unknown.
    /// </summary>
    public delegate void UpdateProgressAction(ProgressReport<CollectStateEnum> progressReport);

    private readonly ILogger<CollectingFilesViewModel> _logger;
    /// <summary>
    /// Shared with other view models. This class writes CurrentWorkingTempDirectory after a collect
    /// or cancel, and OriginFolderFolderStructures after a folder walk.
    /// </summary>
    private readonly MemoryStorage _memoryStorage;
    /// <summary>
    /// May be null. The progress subscription is skipped when it is null, but CollectFiles and
    /// CancelCollectFiles dereference it with the null-forgiving operator.
    /// </summary>
    private readonly IReporterMessageClient? _reporterMessageClient;
    private readonly HistoryRouter<ViewModelBase> _router;

    [ObservableProperty]
    private long _collectFilesPercentage;

    /// <summary>
    /// Group-to-states map that decides which states CollectFiles asks the hub for. It is replaced
    /// whenever IsBsodDumpsChecked changes.
    /// </summary>
    [ObservableProperty]
    private Dictionary<CollectGroupEnum, List<CollectStateEnum>> _dictionaryGroupState;

    [ObservableProperty]
    private ExceptionCode? _errorCode;

    [ObservableProperty]
    private bool _isBsodDumpsChecked;

    /// <summary>
    /// Set by CancelCollectFiles and read by CollectFiles after its hub call returns, so a late
    /// response from a cancelled run is discarded.
    /// </summary>
    [ObservableProperty]
    private bool _isCancelled;

    [ObservableProperty]
    private bool _isCollectFileSuccess;

    [ObservableProperty]
    private bool _isCrashDumpsChecked;

    [ObservableProperty]
    private string _note = string.Empty;

    [ObservableProperty]
    private string _subTitle = string.Empty;

    [ObservableProperty]
    private string _title = string.Empty;

    public CollectingFilesViewModel(ILogger<CollectingFilesViewModel> logger
        , HistoryRouter<ViewModelBase> router
        , IReporterMessageClient? reporterMessageClient
        , MemoryStorage memoryStorage)
    {
        _logger = logger;
        _router = router;
        _reporterMessageClient = reporterMessageClient;
        _memoryStorage = memoryStorage;

        // Built before AppStateUtil.Load, while IsBsodDumpsChecked still has its default false. If
        // loading restores it as true, the change handler below rebuilds the groups with Minidump.
        DictionaryGroupState = GetCollectStateGroup();

        // Without a client there is no progress subscription, so CollectFilesPercentage only
        // changes when a collect fails and resets it to 0.
        if (reporterMessageClient != null)
        {
            _reporterMessageClient.ReceiveCollectFilesReportEvent += ReporterMessageClientOnProgressReport;
        }

        // Registers the two checkbox properties for persistence. This must run before Load so that
        // those values are restored, and before any Save from the change handlers.
        AppStateUtil.Tracker.Configure<CollectingFilesViewModel>()
            .Property(x => x.IsBsodDumpsChecked)
            .Property(x => x.IsCrashDumpsChecked);

        AppStateUtil.Load(this);
    }

    public event UpdateProgressAction? UpdateProgressEvent;

    [RelayCommand]
    private void Navigate(string parameter = "")
    {
        // In the designer there is no router target, so navigation is a no-op. Any parameter other
        // than the two screen codes also does nothing.
        if (Design.IsDesignMode)
        {
            return;
        }

        switch (parameter)
        {
            case ScreenCode.HomeScreen:
            {
                _logger.LogInformation("Navigating to Home screen");

                // GoTo returns the target view model, so the dump choices are copied onto the Home
                // screen and both screens stay in sync.
                var target = _router.GoTo<HomeScreenViewModel>();
                target.IsCrashDumpsChecked = IsCrashDumpsChecked;
                target.IsBsodDumpsChecked = IsBsodDumpsChecked;

                break;
            }
            case ScreenCode.CaseSelectionScreen:
            {
                _logger.LogInformation("Navigating to Case Selection screen");
                _router.GoTo<CaseSelectionViewModel>();

                break;
            }
        }
    }

    private void ReporterMessageClientOnProgressReport(object? sender, ProgressReport<CollectStateEnum> e)
    {
        _logger.LogDebug("Received progress report: {PercentageComplete}%, State: {State}",
            e.PercentageComplete, e.AdditionContent);

        // The percentage is always applied, even for Unknown-state reports, which only skip the
        // forwarded event below.
        CollectFilesPercentage = e.PercentageComplete;

        if (e.AdditionContent == CollectStateEnum.Unknown)
        {
            return;
        }

        UpdateProgressEvent?.Invoke(e);
    }

    [RelayCommand]
    private async Task CollectFiles()
    {
        // The designer gets a fake five-second run, so a busy state can be previewed without a
        // hub.
        if (Design.IsDesignMode)
        {
            await Task.Delay(TimeSpan.FromSeconds(5));
            return;
        }

        _logger.LogInformation("Start the collect files process");
        // Resets the result flags from any previous run before awaiting the hub, so the view does
        // not show stale success or error state.
        IsCancelled = false;
        IsCollectFileSuccess = false;
        ErrorCode = null;

        ObvotoHubResponseStatusEnum collectFilesStatus;
        CreateTempDirectoryUseCaseResponse? tempDirectory;

        // Flattens every group's list into the single list of states the hub expects. The Windows
        // list includes Minidump only while IsBsodDumpsChecked is true, and ZipFiles is added
        // after the other groups.
        var collectGroupStates = DictionaryGroupState.Values.SelectMany(x => x).ToList();

        if (Constants.IsWindows)
        {
            // Only the Windows hub takes the crash-dump choice. The BSOD choice reaches it only as
            // the presence of Minidump in the state list.
            var response = await _reporterMessageClient!.HubServerWindows.CollectAll(collectGroupStates,
                IsCrashDumpsChecked);

            collectFilesStatus = response.Status;
            tempDirectory = response.Result?.TempDirectory;
            ErrorCode = response.ErrorCode;
        }
        else
        {
            var response = await _reporterMessageClient!.HubServerMac.CollectAll(collectGroupStates);

            collectFilesStatus = response.Status;
            tempDirectory = response.Result?.TempDirectory;
            ErrorCode = response.ErrorCode;
        }

        // Cancellation is only checked after the hub answers. The method then returns without
        // touching MemoryStorage, which CancelCollectFiles has already cleared.
        if (IsCancelled)
        {
            _logger.LogInformation("Collect files process was cancelled");
            return;
        }

        // On any non-Success status the temp directory is cleared and the percentage reset to 0.
        // ErrorCode keeps whatever the hub returned.
        if (collectFilesStatus != ObvotoHubResponseStatusEnum.Success)
        {
            _logger.LogInformation("Failed to collect files, received response: {@Response}", collectFilesStatus);
            _memoryStorage.CurrentWorkingTempDirectory = null;

            CollectFilesPercentage = 0;
            IsCollectFileSuccess = false;
        }
        else
        {
            _logger.LogInformation(
                "Collected files successfully. Timestamp: {Timestamp}, Working directory: {WorkingDirectory}",
                tempDirectory?.Timestamp, tempDirectory?.BaseDirectoryPath);

            _logger.LogInformation("Zipped support info successfully");
            // The stored directory is what SaveCollectedFolderStructureLog later reads its
            // SupportInfoDirectoryPath from.
            _memoryStorage.CurrentWorkingTempDirectory = tempDirectory;
            IsCollectFileSuccess = true;
        }
    }

    [RelayCommand]
    private Task CancelCollectFiles()
    {
        _logger.LogDebug("User press cancel button to cancelled the collect files process");

        // Set before the hub is told to cancel, so the pending CollectFiles sees it whenever its
        // response arrives.
        IsCancelled = true;
        _memoryStorage.CurrentWorkingTempDirectory = null;

        if (!Constants.IsWindows)
        {
            return _reporterMessageClient!.HubServerMac.CancelCurrentTask();
        }

        return _reporterMessageClient!.HubServerWindows.CancelCurrentTask();
    }

    /// <summary>
    /// The groups and their order depend on the platform. On Windows, BSOD (Minidump) is appended to
    /// SystemLogData only while IsBsodDumpsChecked is true, which is why this is rebuilt when
    /// that choice changes.
    /// </summary>
    private Dictionary<CollectGroupEnum, List<CollectStateEnum>> GetCollectStateGroup()
    {
        var output = new Dictionary<CollectGroupEnum, List<CollectStateEnum>>();

        if (Constants.IsWindows)
        {
            output.Add(key: CollectGroupEnum.SystemInfo,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.SystemInfo
                    , CollectStateEnum.SystemInfoLog
                    , CollectStateEnum.DirectXDiagnosisInfo
                    , CollectStateEnum.InstalledApplicationsList
                    , CollectStateEnum.InstalledApplicationsList64Bit
                    , CollectStateEnum.InstalledUpdates
                    , CollectStateEnum.ProcessList
                    , CollectStateEnum.PerformanceLog
                });

            var systemLogStates = new List<CollectStateEnum>
            {
                CollectStateEnum.AppEventLog
                , CollectStateEnum.SystemEventLog
            };

            if (IsBsodDumpsChecked)
            {
                systemLogStates.Add(CollectStateEnum.Minidump);
            }

            output.Add(key: CollectGroupEnum.SystemLogData, systemLogStates);

            output.Add(key: CollectGroupEnum.InstallationLogs,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.DeviceInstallLog
                    , CollectStateEnum.AppXDeploymentServer
                    , CollectStateEnum.AppxPackagingOM
                    , CollectStateEnum.MsiInstallLog
                    , CollectStateEnum.SetupInstallLog
                    , CollectStateEnum.InnoSetupLog
                });

            output.Add(key: CollectGroupEnum.DeviceInfo,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.DeviceLog
                    , CollectStateEnum.UsbTree
                    , CollectStateEnum.UsbTreeView
                });

            output.Add(key: CollectGroupEnum.ApplicationLogs,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.Obvoto
                    , CollectStateEnum.Studio
                    , CollectStateEnum.StudioSummaryLogs
                    , CollectStateEnum.WaveLink3
                    , CollectStateEnum.WaveLink3SummaryLogs
                    , CollectStateEnum.WaveCast
                    , CollectStateEnum.WaveCastSummaryLogs
                    , CollectStateEnum.StreamDeckPluginLogs
                    , CollectStateEnum.ObsStudio
                    , CollectStateEnum.StreamLabObs
                    , CollectStateEnum.ProgramData
                    , CollectStateEnum.ProgramDataXSplit
                    , CollectStateEnum.Sentry
                });
        }
        else
        {
            output.Add(key: CollectGroupEnum.SystemInfo,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.AppleSystemProfiler
                    , CollectStateEnum.AppleSystemProfilerFull
                    , CollectStateEnum.AppleSystemProfilerLogs
                    , CollectStateEnum.LaunchItems
                    , CollectStateEnum.LaunchServices
                    , CollectStateEnum.QuickTimeComponents
                    , CollectStateEnum.UserQuickTimeComponents
                });

            output.Add(key: CollectGroupEnum.SystemLogData,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.SystemLog
                    , CollectStateEnum.CrashReporter
                    , CollectStateEnum.UserCrashReporter
                    , CollectStateEnum.DiagnosticReports
                    , CollectStateEnum.DiagnosticReportsRetired
                    , CollectStateEnum.UserDiagnosticReports
                });

            output.Add(key: CollectGroupEnum.Ioreg,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.Ioreg
                });

            output.Add(key: CollectGroupEnum.DeviceInfo,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.CameraHubAppSettings
                    , CollectStateEnum.CameraHubPreferences
                    , CollectStateEnum.CameraHubSettings
                    , CollectStateEnum.ControlCenterPreferences
                    , CollectStateEnum.GameCaptureHdLibraryPermissions
                    , CollectStateEnum.GameCaptureHdLibraryStructure
                    , CollectStateEnum.GameCaptureHdPreferences
                    , CollectStateEnum.StreamDeckPreferences
                    , CollectStateEnum.VideoCapturePreferences
                    , CollectStateEnum.WaveLinkPreferences
                    , CollectStateEnum.WaveLinkSettings
                    , CollectStateEnum.WaveLink3Config
                    , CollectStateEnum.ThunderboltDockUtilityPreferences
                });

            output.Add(key: CollectGroupEnum.ApplicationLogs,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.StudioLogs
                    , CollectStateEnum.WaveLink3
                    , CollectStateEnum.StreamDeckPluginLogs
                    , CollectStateEnum.EpocCamLogs
                    , CollectStateEnum.ObsLinkApplicationSupport
                    , CollectStateEnum.ScreenLinkLogs
                    , CollectStateEnum.SparkleUpdateLog
                    , CollectStateEnum.Sentry
                });

            output.Add(key: CollectGroupEnum.ObvotoLogs,
                new List<CollectStateEnum>
                {
                    CollectStateEnum.ObvotoLogs
                });
        }

        // The service zips the support folder after every other state; it is sent last.
        output.Add(key: CollectGroupEnum.ZipFiles, new List<CollectStateEnum> { CollectStateEnum.ZipFiles });

        return output;
    }

    [RelayCommand]
    private async Task SaveCollectedFolderStructureLog()
    {
        // A null directory or a null path both become an empty string. The method then returns
        // early and leaves the previously stored folder structure unchanged.
        var path = _memoryStorage.CurrentWorkingTempDirectory?.SupportInfoDirectoryPath ?? string.Empty;

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        // The walk starts at level 0 for the top-level entries of the support folder.
        var folderStructures = await GetFilesAndFolders(path, 0, true);

        // Copies the top-level entries into a plain list sized to the count. The child collections
        // inside each model are carried over as they are.
        var originFolderStructures = new List<FolderAndFileCombineModel>(folderStructures.Count);

        foreach (var folderStructure in folderStructures)
        {
            originFolderStructures.Add(folderStructure);
        }

        _memoryStorage.OriginFolderFolderStructures = originFolderStructures;
    }

    private async Task<ObservableCollection<FolderAndFileCombineModel>> GetFilesAndFolders(string path, int level,
        bool isParentCanDelete)
    {
        var output = new ObservableCollection<FolderAndFileCombineModel>();

        // Both calls list only the direct children of path. Deeper levels come from the recursive
        // call for each folder.
        var files = Directory.GetFiles(path);
        var folders = Directory.GetDirectories(path);

        // An empty directory yields an empty collection, which also ends the recursion for that
        // branch.
        if (files.Length == 0 && folders.Length == 0)
        {
            return output;
        }

        // Folders are added before files, each list in the order the directory calls return it.
        foreach (var item in folders)
        {
            // Every folder is marked as not deletable, and that false is passed down as the child
            // call's parent flag.
            var isCanDelete = false;
            var dirInfo = new DirectoryInfo(item);

            // A folder's size is the sum of every file beneath it at any depth. This is computed
            // on a background thread so that deep trees do not block the caller.
            var sizeInByte = await Task.Run(() => dirInfo.EnumerateFiles("*", SearchOption.AllDirectories)
                .Sum(file => file.Length));

            output.Add(new FolderAndFileCombineModel(dirInfo.Name, sizeInByte
                , GetSizeLabel(sizeInByte)
                , FileType.FileFolder
                , item
                , level
                , true
                , isCanDelete
                , await GetFilesAndFolders(item, level + 1, isCanDelete)
            ));
        }

        foreach (var item in files)
        {
            var fileInfo = new FileInfo(item);
            output.Add(new FolderAndFileCombineModel(fileInfo.Name
                , fileInfo.Length
                , GetSizeLabel(fileInfo.Length)
                , GetTypeFileName(fileInfo.Extension), item
                , level
                , false
                , false));
        }

        return output;
    }

    private string GetTypeFileName(string extension)
    {
        // Known extensions map to a display type name. Any other extension, including an empty
        // one, is shown as the raw extension string.
        return extension switch
        {
            Extension.TextDocument => FileType.TextDocument,
            Extension.TXTFile => FileType.TXTFile,
            Extension.EventLog => FileType.EventLog,
            Extension.CSV => FileType.CSV,
            Extension.XML => FileType.XML,
            Extension.SystemInformationFile => FileType.SystemInformationFile,
            Extension.JSONFile => FileType.JSONFile,
            Extension.BINFile => FileType.BINFile,
            _ => extension
        };
    }

    private string GetSizeLabel(double size)
    {
        var labels = new List<string>
        {
            "bytes", "KB", "MB", "GB", "TB"
        };
        var labelOrder = 0;


        // Divides by 1024 while the rounded quotient is at least 1, which also promotes values
        // from just over half a unit. Example: 1536 rounds to 2, becomes 1.5 at KB, and 1.5/1024
        // rounds to 0, giving "1.5 KB". 600 gives "0.59 KB". 512 stays "512 bytes" because
        // Math.Round(0.5) is 0 under banker's rounding.
        while (Math.Round(size / 1024) >= 1)
        {
            size /= 1024;
            labelOrder++;
        }

        return $"{Math.Round(size, 2)} {labels[labelOrder]}";
    }

    partial void OnIsBsodDumpsCheckedChanged(bool value)
    {
        // Persists the choice, then rebuilds the groups so that the next CollectFiles includes or
        // omits Minidump.
        AppStateUtil.Save(this);
        DictionaryGroupState = GetCollectStateGroup();
    }

    /// <summary>
    /// Only persisted. The crash-dump choice is passed directly to the Windows hub call rather than
    /// stored in the state groups.
    /// </summary>
    partial void OnIsCrashDumpsCheckedChanged(bool value)
    {
        AppStateUtil.Save(this);
    }
}
