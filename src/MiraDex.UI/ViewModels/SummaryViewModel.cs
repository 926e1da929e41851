/*
 * Backs a summary screen that holds the ticket description, attachment and support-info state, and
 * saves that state through AppStateUtil whenever a property changes. Closing the view-files dialog
 * asks the Windows or Mac hub client to zip the support-info directory, then asks for the zip's
 * size, formats it for display and flags whether it is over the limit. Removing an attachment goes
 * through a confirm window: ShowConfirmDialog stores the chosen ConfirmModel in the shared
 * Constants.Confirm, and when that window closes with its yes action set, ExecuteYesAction reads
 * the key back and runs DeleteFile.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.SimpleRouter;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Common;
using MiraDex.UI.Controls.DropZone;
using MiraDex.UI.Models;
using MiraDex.UI.Utils;
using MiraDex.UI.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using static MiraDex.UI.Utils.LanguageUtils;

namespace MiraDex.UI.ViewModels;

public partial class SummaryViewModel : ViewModelBase
{

  /// <summary>
  /// Limit of 2.5 × 1024³ = 2,684,354,560 bytes; a zip strictly larger than this sets
  /// IsOverLimitSize.
  /// </summary>
  private const long MaxSizeOfSupportInfo = (long)(2.5 * 1024 * 1024 * 1024);

  /// <summary>
  /// ShowConfirmDialog looks up entries in this list by Key, so each key must be unique; the only
  /// entry here is for RemoveFileFolder.
  /// </summary>
  private readonly List<ConfirmModel> _confirms =
  [
    new()
    {
      Content = GetLanguageResource("ConfirmRemoveFileFolderContentWarning"),
      Title = string.Empty,
      NoTitle = GetLanguageResource("CancelButtonText"),
      YesTitle = GetLanguageResource("ConfirmRemoveFileFolderYesTitle"),
      Key = ConfirmKey.RemoveFileFolder,
      IsDanger = true
    }
  ];

  private readonly ILogger<SummaryViewModel> _logger;

  private readonly MemoryStorage _memoryStorage;

  private readonly IReporterMessageClient _reporterMessageClient;

  private readonly HistoryRouter<ViewModelBase> _router;

  [ObservableProperty]
  private ObvotoDropZoneItemModel? _currentSelectedFile;

  [ObservableProperty]
  private bool _isHaveATicket;

  [ObservableProperty]
  private bool _isHaveAttachments;

  [ObservableProperty]
  private bool _isOverLimitSize;

  [ObservableProperty]
  private string _supportInfoFileSize;

  [ObservableProperty]
  private TicketDescriptionDataModel _ticketDescription;


  public SummaryViewModel(
    ILogger<SummaryViewModel> logger,
    HistoryRouter<ViewModelBase> router,
    IReporterMessageClient reporterMessageClient,
    MemoryStorage memoryStorage)
  {
    // Assigning the backing fields raises no change notification, so OnPropertyChanged does not
    // run Save before the tracker is configured and Load has run. The size limit starts out as
    // exceeded.
    _isOverLimitSize = true;
    _supportInfoFileSize = string.Empty;
    _ticketDescription = new TicketDescriptionDataModel();
    _logger = logger;
    _router = router;
    _reporterMessageClient = reporterMessageClient;
    _memoryStorage = memoryStorage;

    // Configure must run before Load so the listed properties are the ones restored and saved.
    AppStateUtil.Tracker.Configure<SummaryViewModel>()
      .Property(x => x.CurrentSelectedFile)
      .Property(x => x.IsHaveATicket)
      .Property(x => x.IsHaveAttachments)
      .Property(x => x.IsOverLimitSize)
      .Property(x => x.SupportInfoFileSize)
      .Property(x => x.TicketDescription);
    AppStateUtil.Load(this);
  }

  protected override void OnPropertyChanged(PropertyChangedEventArgs e)
  {
    // Saves before base raises the event, so the stored state already holds the new value when
    // listeners run.
    AppStateUtil.Save(this);

    base.OnPropertyChanged(e);
  }

  /// <summary>
  ///   Navigate to screen
  /// </summary>
  [RelayCommand]
  private void Navigate(string parameter = "")
  {
    if (Design.IsDesignMode)
      return;

    // An empty or unknown parameter matches no case and nothing happens. The target view model
    // gets the same TicketDescription instance, not a copy.
    switch (parameter)
    {
      case ScreenCode.TicketDescriptionScreen:
        _logger.LogInformation("Navigating to Ticket Description screen");
        var ticketDescriptionDataContext = _router.GoTo<TicketDescriptionViewModel>();
        ticketDescriptionDataContext.TicketDescription = TicketDescription;
        ticketDescriptionDataContext.IsHaveATicket = IsHaveATicket;
        break;
      case ScreenCode.UploadAndWaitScreen:
        _logger.LogInformation("Navigating to Upload and Wait screen");
        var uploadAndWaitDataContext = _router.GoTo<UploadAndWaitViewModel>();
        uploadAndWaitDataContext.TicketDescription = TicketDescription;
        uploadAndWaitDataContext.IsHaveATicket = IsHaveATicket;
        break;
    }
  }

  /// <summary>
  ///   Open the view files dialog
  /// </summary>
  [RelayCommand]
  private async Task OpenViewFilesDialog()
  {
    if (Design.IsDesignMode)
      return;

    if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
    {
      _logger.LogError("Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime");
      return;
    }

    // The dialog needs the window named Main as its owner. It refuses to open a second dialog if a
    // window named ViewFiles is already listed.
    var mainWindow = desktop.Windows
      .FirstOrDefault(x => x.Name is not null && x.Name.Equals("Main"));
    var dialogWindow = desktop.Windows
      .FirstOrDefault(x => x.Name is not null && x.Name.Equals("ViewFiles"));
    if (mainWindow is null || dialogWindow is not null)
    {
      _logger.LogError("Main window is null or dialog window is not null");
      return;
    }

    _logger.LogDebug("Opening View Files dialog");

    var viewFilesViewModel = new ViewFilesViewModel
    {
      CurrentWorkingTempDirectory = _memoryStorage.CurrentWorkingTempDirectory
    };
    var viewFilesDialog = new ViewFilesWindow
    {
      DataContext = viewFilesViewModel
    };

    // The close is always cancelled first so the window stays open while the async zip runs. The
    // finally block then detaches this handler and closes the window itself, so that second Close
    // is not cancelled again. This also happens on the early returns.
    async void OnViewFilesDialogClosing(object? sender, WindowClosingEventArgs e)
    {
      try
      {
        e.Cancel = true;
        // When the flag is set, it is cleared and the zip and size refresh are skipped for this
        // close only. The window still closes through the finally block.
        if (Constants.IsNoDeteledFileFolder)
        {
          Constants.IsNoDeteledFileFolder = false;
          return;
        }

        viewFilesViewModel.IsLoading = true;

        _logger.LogDebug("Dialog window closed");

        var currentWorkingTempDirectory = _memoryStorage.CurrentWorkingTempDirectory;

        // Get support info file
        if (string.IsNullOrEmpty(currentWorkingTempDirectory?.SupportInfoZipFilePath))
        {
          _logger.LogInformation("SupportInfoZipFilePath is null or empty");

          // With no zip path there is nothing to measure, so the shown size is cleared.
          SupportInfoFileSize = string.Empty;
          return;
        }

        _logger.LogInformation("Start zipping support info");

        var sourceDirectoryName = currentWorkingTempDirectory?.SupportInfoDirectoryPath ?? string.Empty;
        var destinationArchiveFileName = currentWorkingTempDirectory?.SupportInfoZipFilePath ?? string.Empty;
        ObvotoHubResponse<bool> response;
        if (Core.Constants.IsWindows)
          response = await _reporterMessageClient.HubServerWindows.ZipDirectory(
            sourceDirectoryName,
            destinationArchiveFileName
          );
        else
          response = await _reporterMessageClient.HubServerMac.ZipDirectory(
            sourceDirectoryName,
            destinationArchiveFileName
          );
        if (response.Status != ObvotoHubResponseStatusEnum.Success)
        {
          _logger.LogInformation(
            "Failed to zip support info, received response: {@response}",
            response.Status
          );
          // A failed zip leaves the size blank instead of showing a stale value.
          SupportInfoFileSize = string.Empty;
          return;
        }

        // Update support info file size
        await UpdateSupportInfoFileSize();
      }
      finally
      {
        // Close the dialog window after we have done it
        if (sender is Window window)
        {
          window.Closing -= OnViewFilesDialogClosing;
          // The hub call resumes on the captured context; window operations are still marshalled
          // to the UI thread.
          Dispatcher.UIThread.Invoke(window.Close);
        }
      }
    }

    viewFilesDialog.Closing += OnViewFilesDialogClosing;

    // Completes only once the dialog has actually closed.
    await viewFilesDialog.ShowDialog(mainWindow);
  }

  /// <summary>
  ///   Update support info file size
  /// </summary>
  [RelayCommand]
  private async Task UpdateSupportInfoFileSize()
  {
    if (Design.IsDesignMode)
      return;

    _logger.LogDebug("Updating support info file size");

    var currentWorkingTempDirectory = _memoryStorage.CurrentWorkingTempDirectory;
    if (string.IsNullOrEmpty(currentWorkingTempDirectory?.SupportInfoZipFilePath))
    {
      _logger.LogInformation("SupportInfoZipFilePath is null or empty");
      SupportInfoFileSize = string.Empty;
      return;
    }

    _logger.LogInformation("Getting support info file size");

    long fileSizeInBytes;
    // The size comes from the hub process for the current platform, not from the local file
    // system.
    if (Core.Constants.IsWindows)
      fileSizeInBytes = await _reporterMessageClient.HubServerWindows.GetFileSize(
        currentWorkingTempDirectory.SupportInfoZipFilePath
      );
    else
      fileSizeInBytes = await _reporterMessageClient.HubServerMac.GetFileSize(
        currentWorkingTempDirectory.SupportInfoZipFilePath
      );

    _logger.LogInformation("File size in bytes: {fileSizeInBytes}", fileSizeInBytes);

    var result = (double)fileSizeInBytes;
    IsOverLimitSize = fileSizeInBytes > MaxSizeOfSupportInfo;
    var sizes = new List<string>
      { "bytes", "KB", "MB", "GB", "TB" };
    var order = 0;
    // Divides by 1024 while the next unit would round to at least 1. For example, 1,572,864 bytes
    // goes to 1536 and then 1.5, and shows as "1.5 MB". Because Math.Round rounds to even, 600
    // bytes shows as "0.59 KB", 512 bytes stays "512 bytes", and 0 bytes shows as "0 bytes".
    while (Math.Round(result / 1024) >= 1)
    {
      result /= 1024;
      order++;
    }

    SupportInfoFileSize = $"{Math.Round(result, 2)} {sizes[order]}";

    _logger.LogInformation("Support info file size: {supportInfoFileSize}", SupportInfoFileSize);
  }

  /// <summary>
  ///   Show the confirm dialog
  /// </summary>
  [RelayCommand]
  private void ShowConfirmDialog(string key)
  {
    #region Get the main window

    if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
      return;
    var mainWindow = desktop.Windows
      .FirstOrDefault(x => x.Name is not null && x.Name.Equals("Main"));
    if (mainWindow is null)
      return;

    #endregion

    // Constants.Confirm is shared state that the closing handler and ExecuteYesAction read later.
    // An unknown key leaves it null and no window opens.
    Constants.Confirm = _confirms.Find(x =>
      !string.IsNullOrEmpty(x.Key) && x.Key.Equals(key)
    );

    if (Constants.Confirm is null)
      return;

    // This changes the ConfirmModel stored in _confirms itself. If no file is selected, the title
    // from the previous call or the initial empty string stays.
    if (key.Equals(ConfirmKey.RemoveFileFolder) && CurrentSelectedFile is not null)
      Constants.Confirm.Title =
        string.Format(GetLanguageResource("ConfirmRemoveFileFolderTitle"), CurrentSelectedFile.FileName);

    var confirmWindow = new ConfirmWindow();

    void OnConfirmWindowClosing(object? sender, WindowClosingEventArgs e)
    {
      try
      {
        // Only a confirm whose IsYesAction is true runs the action. Any other close just detaches
        // and closes.
        if (Constants.Confirm is not { IsYesAction: true })
          return;

        ExecuteYesActionCommand.Execute(null);
      }
      finally
      {
        if (sender is Window window)
        {
          window.Closing -= OnConfirmWindowClosing;
          Dispatcher.UIThread.Invoke(window.Close);
        }
      }
    }

    confirmWindow.Closing += OnConfirmWindowClosing;

    // Not awaited, so this method returns while the confirm window is still open.
    confirmWindow.ShowDialog(mainWindow);
  }

  /// <summary>
  ///   Delete file
  /// </summary>
  [RelayCommand]
  private void DeleteFile()
  {
    if (CurrentSelectedFile is null)
      return;

    // IsHaveAttachments is recomputed after removal. A null Attachments list gives null > 0, which
    // is false.
    TicketDescription.Attachments?.Remove(CurrentSelectedFile);
    IsHaveAttachments = TicketDescription.Attachments?.Count > 0;
    // Clearing the selection means a repeated delete or confirm does nothing until another file is
    // chosen.
    CurrentSelectedFile = null;
  }

  [RelayCommand]
  private void ExecuteYesAction()
  {
    // Dispatches on the key stored by ShowConfirmDialog; RemoveFileFolder is the only key acted on
    // here.
    if (Constants.Confirm?.Key == ConfirmKey.RemoveFileFolder)
      DeleteFileCommand.Execute(null);
  }
}
