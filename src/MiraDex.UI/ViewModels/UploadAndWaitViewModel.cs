/*
 * Drives the upload-and-wait screen. It turns the ticket description into an upload request,
 * stages and zips attachments, gets an upload URL, uploads the support info and attachment zips,
 * and fetches analysis suggestions, with each step as its own command that the view runs in order.
 * Every file and network operation goes through the hub client, and Constants.IsWindows picks the
 * Windows or Mac hub each time. The steps share state: MemoryStorage holds the request, which
 * gains its TimestampId in Preparing and is resent in GetAnalysisSuggestion, and it also holds the
 * suggestions, while GetUploadUrlResponse and IsZipAttachmentsSuccess carry results from Preparing
 * into UploadFilesToAnalyzer. Each step reports through its own success flag and error code, and
 * it checks IsCancelled after each awaited hub call so that a cancel stops it quietly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.SimpleRouter;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.Exceptions;
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Common;
using MiraDex.UI.Models;
using MiraDex.UI.Utils;
using MiraDex.UI.Windows;
using Constants = MiraDex.Core.Constants;
using Timer = System.Timers.Timer;

namespace MiraDex.UI.ViewModels
{
    public partial class UploadAndWaitViewModel : ViewModelBase
    {
        private readonly ILogger<UploadAndWaitViewModel> _logger;
        /// <summary>
        /// Progress clock, created and wired in the constructor; StartTimer and StopTimer control
        /// it.
        /// </summary>
        private readonly Timer _timer;
        private readonly HistoryRouter<ViewModelBase> _router;
        private readonly IReporterMessageClient _reporterMessageClient;
        /// <summary>
        /// Shared with other view models: it carries the upload request, the working temp directory
        /// paths, the original folder snapshot and the suggestions handed to the analysis result
        /// screen.
        /// </summary>
        private readonly MemoryStorage _memoryStorage;

        /// <summary>
        /// Set only by a successful Preparing and reset to null when getting the URL fails;
        /// UploadFilesToAnalyzer will not upload without it.
        /// </summary>
        [ObservableProperty] private S3BucketGetUploadUrlResponse _getUploadUrlResponse;
        [ObservableProperty] private bool _isAnalyzingSuccess;
        /// <summary>
        /// Set by CancelCollectFiles. The async commands test it after each awaited hub call and
        /// return without touching their success flags or error codes.
        /// </summary>
        [ObservableProperty] private bool _isCancelled;
        /// <summary>
        /// Chooses between updating an existing ticket and opening a new one: it decides whether
        /// the request carries the ticket number or the subject, and it is passed to every screen
        /// Navigate opens.
        /// </summary>
        [ObservableProperty] private bool _isHaveATicket;
        [ObservableProperty] private bool _isPreparingSuccess;
        [ObservableProperty] private bool _isSendingSuccess;
        /// <summary>
        /// Also decides whether UploadFilesToAnalyzer sends the attachments zip path or an empty
        /// string.
        /// </summary>
        [ObservableProperty] private bool _isZipAttachmentsSuccess;
        [ObservableProperty] private string _mainTitle = string.Empty;
        [ObservableProperty] private string _subTitle = string.Empty;
        [ObservableProperty] private TicketDescriptionDataModel _ticketDescription;
        /// <summary>
        /// Driven both by hub progress reports and by the timer ticks.
        /// </summary>
        [ObservableProperty] private long _uploadingPercentage;
        /// <summary>
        /// Each command clears its own error code when it starts and fills it from the failing hub
        /// response, so a value always belongs to the latest run of that step.
        /// </summary>
        [ObservableProperty] private ExceptionCode? _preparingErrorCode;
        [ObservableProperty] private ExceptionCode? _uploadFilesToAnalyzerErrorCode;
        [ObservableProperty] private ExceptionCode? _getAnalysisSuggestionErrorCode;

        /// <summary>
        /// Services come from the container. The constructor wires the timer and progress events
        /// and then loads tracked state, so TicketDescription and IsHaveATicket may already hold
        /// values before any command runs.
        /// </summary>
        public UploadAndWaitViewModel(
            ILogger<UploadAndWaitViewModel> logger,
            HistoryRouter<ViewModelBase> router,
            IReporterMessageClient reporterMessageClient,
            MemoryStorage memoryStorage)
        {
            _logger = logger;
            _router = router;
            _reporterMessageClient = reporterMessageClient;
            _memoryStorage = memoryStorage;

            // Each tick adds one to UploadingPercentage, so 100 ticks take 100 × 1.8 s = 180 s,
            // three minutes to reach 100.
            _timer = new Timer(1800); // 1.8 s

            _timer.Elapsed += Timer_Elapsed;

            // Only the progress subscription is skipped when the client is null; the commands use
            // the client without this check.
            if (reporterMessageClient != null)
            {
                _reporterMessageClient.ReceiveUploadingFilesReportEvent +=
                    ReporterMessageClientOnReceiveUploadingFilesReportEvent;
            }

            // Only these two properties are registered with the tracker. The configuration comes
            // before Load so the tracker knows them when the state is loaded.
            AppStateUtil.Tracker.Configure<UploadAndWaitViewModel>()
                .Property(x => x.TicketDescription)
                .Property(x => x.IsHaveATicket);

            AppStateUtil.Load(this);
        }

        /// <summary>
        /// Hands the whole view model to AppStateUtil.Save on every property change, before
        /// listeners are notified, so even frequent changes such as each percentage tick trigger a
        /// save.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            AppStateUtil.Save(this);
            base.OnPropertyChanged(e);
        }

        #region Uploading files report

        /// <summary>
        /// Raised by the hub client while files upload. The bar takes the reported percentage and
        /// the subtitle shows the byte counts divided by 1024, e.g. 2,560,000 of 5,120,000 bytes
        /// reads "2500 kB/5000 kB".
        /// </summary>
        private void ReporterMessageClientOnReceiveUploadingFilesReportEvent(object sender, ProgressReport e)
        {
            _logger.LogDebug("Uploading files report: {@ProgressReport}", e);

            UploadingPercentage = e.PercentageComplete;
            SubTitle = $"{e.Current / 1024} kB/{e.Total / 1024} kB";
        }

        #endregion

        #region Navigate

        /// <summary>
        /// Opens the screen named by a ScreenCode constant and passes the ticket state on. An
        /// unknown code does nothing, and in the designer nothing navigates.
        /// </summary>
        [RelayCommand]
        private void Navigate(string parameter = "")
        {
            if (Avalonia.Controls.Design.IsDesignMode)
            {
                return;
            }

            switch (parameter)
            {
                case ScreenCode.UpdatingSupportCaseScreen:
                {
                    _logger.LogInformation("Navigating to Updating Support Case screen");

                    var viewModel = _router.GoTo<UpdatingSupportCaseViewModel>();
                    // Both finish flags take the same value: true only when the user has no
                    // existing ticket.
                    viewModel.IsFinishWithEscalateAndSuggestion = !IsHaveATicket;
                    viewModel.IsFinishWithoutEscalateAndSuggestion = !IsHaveATicket;

                    break;
                }
                case ScreenCode.AnalysisResultScreen:
                {
                    _logger.LogInformation("Navigating to Analysis Result screen");

                    var viewModel = _router.GoTo<AnalysisResultViewModel>();
                    viewModel.IsHaveATicket = IsHaveATicket;
                    // Suggestions come from MemoryStorage, which GetAnalysisSuggestion fills, or
                    // empties after a failed analysis.
                    viewModel.Suggestions = _memoryStorage.Suggestions;
                    break;
                }
                case ScreenCode.SummaryScreen:
                    _logger.LogInformation("Navigating to Summary screen");
                    _router.GoTo<SummaryViewModel>().IsHaveATicket = IsHaveATicket;
                    break;
                case ScreenCode.SendSuggestionScreen:
                    _logger.LogInformation("Navigating to Send Suggestion screen");
                    _router.GoTo<SendSuggestionViewModel>().IsHaveATicket = IsHaveATicket;
                    break;
            }
        }

        #endregion

        #region Preparing

        /// <summary>
        /// First step of the pipeline: builds the request, checks the support info zip, copies and
        /// zips the attachments and asks for an upload URL. Any failure sets IsPreparingSuccess
        /// false and stops; success stores the URL response and copies its TimestampId into the
        /// request. In design mode it waits 5 s and fakes a successful result.
        /// </summary>
        [RelayCommand]
        private async Task Preparing()
        {
            if (Avalonia.Controls.Design.IsDesignMode)
            {
                await Task.Delay(5000);

                IsZipAttachmentsSuccess = true;
                IsPreparingSuccess = true;

                GetUploadUrlResponse = new()
                {
                    TimestampId = "123456",
                    SupportInfoResponse = new S3BucketGetUploadUrlFileMetadataResponse(),
                    AttachmentsResponse = new S3BucketGetUploadUrlFileMetadataResponse()
                };
                return;
            }

            _logger.LogInformation("Preparing to upload files");

            PreparingErrorCode = null;
            
            // With a ticket, the request carries the ticket number and an empty subject; without
            // one, the number is empty and the subject is sent. Null description fields become
            // empty strings.
            _memoryStorage.GetUploadUrlRequest = new()
            {
                IsTest = true,
                ZendeskTicketNumber =
                    IsHaveATicket ? TicketDescription?.ZendeskTicketNumber : string.Empty,
                Email = TicketDescription?.Email ?? string.Empty,
                Description = TicketDescription?.Description ?? string.Empty,
                ProductType = TicketDescription?.ProductTypeLabel ?? string.Empty,
                Expect = TicketDescription?.Expect ?? string.Empty,
                StepsToReproduce = TicketDescription?.StepsToReproduce ?? string.Empty,
                Subject = IsHaveATicket ? string.Empty : TicketDescription?.Subject ?? string.Empty,
                Tags = ["brand_obvoto", "reporter"]
            };
            _logger.LogInformation("Get upload url request: {@getUploadUrlRequest}",
                _memoryStorage.GetUploadUrlRequest);

            // Tests the description's ticket number, not IsHaveATicket, so the tag is added
            // whenever a number is filled in, even when the request itself sends an empty number.
            if (!string.IsNullOrEmpty(TicketDescription?.ZendeskTicketNumber))
            {
                _logger.LogDebug("Add reporter_modified_ticket tag");
                _memoryStorage.GetUploadUrlRequest.Tags.Add("reporter_modified_ticket");
            }

            _logger.LogDebug("Getting support info file size");

            // A missing working directory gives an empty path, which is still sent to the hub for
            // sizing.
            var supportInfoZipFilePath = _memoryStorage.CurrentWorkingTempDirectory?.SupportInfoZipFilePath ??
                                         string.Empty;
            var supportInfoFileSize =
                Constants.IsWindows
                    ? await _reporterMessageClient.HubServerWindows.GetFileSize(supportInfoZipFilePath)
                    : await _reporterMessageClient.HubServerMac.GetFileSize(supportInfoZipFilePath);
            _logger.LogDebug("Support info file size: {supportInfoFileSize}", supportInfoFileSize);

            if (IsCancelled)
            {
                _logger.LogInformation("Getting support info file size was cancelled");
                return;
            }

            // A size of zero or less fails without an error code, so the view sees
            // IsPreparingSuccess false with PreparingErrorCode null.
            if (supportInfoFileSize <= 0)
            {
                _logger.LogInformation("Invalid support info file size");
                IsPreparingSuccess = false;
                return;
            }

            _logger.LogDebug("Uploading attachments");

            var attachmentsDirectoryPath =
                _memoryStorage.CurrentWorkingTempDirectory?.AttachmentsDirectoryPath ?? string.Empty;
            // Copies each attachment into the attachments directory. Only a Failed status stops
            // preparation with its error code; a result with any other status lets it continue.
            var uploadAttachmentsResult = await UploadAttachments(attachmentsDirectoryPath);

            if (IsCancelled)
            {
                _logger.LogInformation("Uploading attachments was cancelled");
                return;
            }

            if (uploadAttachmentsResult.Status == ObvotoHubResponseStatusEnum.Failed)
            {
                IsPreparingSuccess = false;
                PreparingErrorCode = uploadAttachmentsResult.ErrorCode;
                return;
            }

            _logger.LogDebug("Attachments uploaded");

            _logger.LogDebug("Zipping attachments");

            var attachmentsZipFilePath =
                _memoryStorage.CurrentWorkingTempDirectory?.AttachmentsZipFilePath ?? string.Empty;

            // Files are listed before zipping so that an empty directory can be told apart from a
            // real zip failure.
            var attachmentFiles = Constants.IsWindows
                ? await _reporterMessageClient.HubServerWindows.DirectoryGetFiles(attachmentsDirectoryPath)
                : await _reporterMessageClient.HubServerMac.DirectoryGetFiles(attachmentsDirectoryPath);
            var isEmptyAttachmentDirectory = attachmentFiles.Length == 0;
            var zipAttachmentsResult = Constants.IsWindows
                ? await _reporterMessageClient.HubServerWindows
                    .ZipDirectory(attachmentsDirectoryPath, attachmentsZipFilePath)
                : await _reporterMessageClient.HubServerMac
                    .ZipDirectory(attachmentsDirectoryPath, attachmentsZipFilePath);

            // Set before the cancel check, so it reflects the zip result even when the run is then
            // cancelled.
            IsZipAttachmentsSuccess = zipAttachmentsResult.Result;
            if (IsCancelled)
            {
                _logger.LogInformation("Zipping attachments was cancelled");
                return;
            }

            // A false zip result is let through only when the directory had no files. Even then, a
            // Failed status just below still stops preparation with its error code.
            if (!isEmptyAttachmentDirectory && !IsZipAttachmentsSuccess)
            {
                _logger.LogInformation(
                    "Failed to zip attachments, isEmptyAttachmentDirectory: {isEmptyAttachmentDirectory}, isZipAttachmentsSuccess: {isZipAttachmentsSuccess}",
                    isEmptyAttachmentDirectory, IsZipAttachmentsSuccess);
                IsPreparingSuccess = false;
                return;
            }

            if (zipAttachmentsResult.Status == ObvotoHubResponseStatusEnum.Failed)
            {
                IsPreparingSuccess = false;
                PreparingErrorCode = zipAttachmentsResult.ErrorCode;
                return;
            }

            _logger.LogDebug("Attachments zipped");

            _logger.LogDebug("Getting upload url");

            // Sends the request object held in MemoryStorage, the same one GetAnalysisSuggestion
            // sends later.
            var getUploadUrlResult = Constants.IsWindows
                ? await _reporterMessageClient.HubServerWindows.GetUploadUrl(_memoryStorage.GetUploadUrlRequest)
                : await _reporterMessageClient.HubServerMac.GetUploadUrl(_memoryStorage.GetUploadUrlRequest);

            if (IsCancelled)
            {
                _logger.LogInformation("Getting upload url was cancelled");
                return;
            }

            // Both a non-success status and a null result count as failure. The old response is
            // cleared so UploadFilesToAnalyzer cannot reuse it.
            if (getUploadUrlResult.Status != ObvotoHubResponseStatusEnum.Success || getUploadUrlResult.Result == null)
            {
                _logger.LogInformation("Failed to get upload url, status: {status}, result: {@result}",
                    getUploadUrlResult.Status, getUploadUrlResult.Result);
                IsPreparingSuccess = false;
                GetUploadUrlResponse = null;
                PreparingErrorCode = getUploadUrlResult.ErrorCode;
                return;
            }

            GetUploadUrlResponse = getUploadUrlResult.Result;
            // From here on the request carries the TimestampId, so the later analysis request
            // includes it.
            _memoryStorage.GetUploadUrlRequest.TimestampId = getUploadUrlResult.Result.TimestampId;
            IsPreparingSuccess = true;
        }

        #endregion

        #region Upload files to analyzer

        /// <summary>
        /// Second step: uploads the support info zip and, when zipping succeeded, the attachments
        /// zip, using the URL response from Preparing. Either a Failed status or a false result
        /// marks IsSendingSuccess false. Design mode fakes success after 5 s.
        /// </summary>
        [RelayCommand]
        private async Task UploadFilesToAnalyzer()
        {
            if (Avalonia.Controls.Design.IsDesignMode)
            {
                await Task.Delay(5000);

                IsSendingSuccess = true;
                return;
            }

            _logger.LogInformation("Uploading files to analyzer");

            UploadFilesToAnalyzerErrorCode = null;
            
            // Guards against running before a successful Preparing; no error code is set in this
            // case.
            if (GetUploadUrlResponse == null)
            {
                _logger.LogInformation("Invalid upload url response");

                IsSendingSuccess = false;
                return;
            }

            var supportInfoZipFilePath = _memoryStorage.CurrentWorkingTempDirectory?.SupportInfoZipFilePath ??
                                         string.Empty;
            var attachmentsZipFilePath = _memoryStorage.CurrentWorkingTempDirectory?.AttachmentsZipFilePath ??
                                         string.Empty;
            _logger.LogDebug("Uploading files to analyzer");
            // An empty string replaces the attachments zip path whenever IsZipAttachmentsSuccess
            // is false.
            var uploadFilesToAnalyzerResult = Constants.IsWindows
                ? await _reporterMessageClient.HubServerWindows.UploadFilesToAnalyzer(supportInfoZipFilePath,
                    GetUploadUrlResponse, IsZipAttachmentsSuccess ? attachmentsZipFilePath : string.Empty)
                : await _reporterMessageClient.HubServerMac.UploadFilesToAnalyzer(supportInfoZipFilePath,
                    GetUploadUrlResponse, IsZipAttachmentsSuccess ? attachmentsZipFilePath : string.Empty);
            var isUploadFilesToAnalyzerSuccess = uploadFilesToAnalyzerResult.Result;
            if (IsCancelled)
            {
                _logger.LogInformation("Uploading files to analyzer was cancelled");
                return;
            }

            if (uploadFilesToAnalyzerResult.Status == ObvotoHubResponseStatusEnum.Failed ||
                !isUploadFilesToAnalyzerSuccess)
            {
                _logger.LogInformation(
                    "Failed to upload files to analyzer, isUploadFilesToAnalyzerSuccess: {isUploadFilesToAnalyzerSuccess}",
                    isUploadFilesToAnalyzerSuccess);
                IsSendingSuccess = false;
                UploadFilesToAnalyzerErrorCode = uploadFilesToAnalyzerResult.ErrorCode;
                return;
            }

            _logger.LogDebug("Files uploaded to analyzer");

            IsSendingSuccess = true;
        }

        #endregion

        #region Get analysis suggestion

        /// <summary>
        /// Third step: asks the hub to analyse the uploaded files and turns each returned issue
        /// into a SuggestionModel stored in MemoryStorage. Design mode fakes success after 5 s.
        /// </summary>
        [RelayCommand]
        private async Task GetAnalysisSuggestion()
        {
            if (Avalonia.Controls.Design.IsDesignMode)
            {
                await Task.Delay(5000);

                IsAnalyzingSuccess = true;
                return;
            }

            _logger.LogInformation("Getting analysis suggestion");

            GetAnalysisSuggestionErrorCode = null;
            
            var getAnalysisSuggestionResult = Constants.IsWindows
                ? await _reporterMessageClient.HubServerWindows.GetAnalysisSuggestion(_memoryStorage.GetUploadUrlRequest)
                : await _reporterMessageClient.HubServerMac.GetAnalysisSuggestion(_memoryStorage.GetUploadUrlRequest);

            if (IsCancelled)
            {
                _logger.LogInformation("Getting analysis suggestion was cancelled");
                return;
            }

            // Failure covers a non-success status, a null result, or an empty IssuesAndSolutions
            // list, and the stored suggestions are then cleared. A null list makes the lifted
            // comparison null, which counts as false, so that case falls through and succeeds.
            if (getAnalysisSuggestionResult.Status != ObvotoHubResponseStatusEnum.Success ||
                getAnalysisSuggestionResult.Result == null || getAnalysisSuggestionResult.Result.IssuesAndSolutions?.Count <= 0)
            {
                _memoryStorage.Suggestions = [];
                _logger.LogInformation("Failed to get analysis suggestion, status: {status}, result: {@result}",
                    getAnalysisSuggestionResult.Status, getAnalysisSuggestionResult.Result);
                IsAnalyzingSuccess = false;
                GetAnalysisSuggestionErrorCode = getAnalysisSuggestionResult.ErrorCode;
                return;
            }

            _logger.LogDebug("Analysis suggestions: {@suggestions}", getAnalysisSuggestionResult.Result.IssuesAndSolutions);
            // The null fallback serves that null-list case: three issues give three
            // SuggestionModel entries, while a null list gives an empty list and
            // IsAnalyzingSuccess still becomes true.
            var suggestions = (getAnalysisSuggestionResult.Result.IssuesAndSolutions ?? [])
                .Select(suggestion => new SuggestionModel { Suggestion = suggestion })
                .ToList();

            _memoryStorage.Suggestions = suggestions;
            _logger.LogInformation("Analysis suggestion received");
            IsAnalyzingSuccess = true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Copies each ticket attachment through the hub into directoryPath under its own file
        /// name. No attachment list counts as success, and an empty directory path fails with
        /// DirectoryNotExists. Entries without a path or name are skipped. The first copy whose
        /// status is not Success is returned as is, and the attachments after it are not copied.
        /// </summary>
        private async Task<ObvotoHubResponse<bool>> UploadAttachments(string directoryPath)
        {
            _logger.LogDebug("Uploading attachments");

            if (TicketDescription?.Attachments == null)
            {
                _logger.LogInformation("No attachments to upload");
                return new ObvotoHubResponse<bool>
                {
                    Status = ObvotoHubResponseStatusEnum.Success,
                    Result = true
                };
            }

            if (string.IsNullOrEmpty(directoryPath))
            {
                _logger.LogInformation("Invalid directory path or attachments");
                return new ObvotoHubResponse<bool>
                {
                    Status = ObvotoHubResponseStatusEnum.Failed,
                    ErrorCode = ExceptionCode.DirectoryNotExists,
                    Result = false
                };
            }

            foreach (var attachment in TicketDescription.Attachments)
            {
                _logger.LogDebug("Uploading attachment: {@attachment}", attachment);

                if (string.IsNullOrEmpty(attachment.FilePath) || string.IsNullOrEmpty(attachment.FileName))
                {
                    _logger.LogInformation("Invalid attachment file path or file name");
                    continue;
                }

                _logger.LogDebug("Copying attachment file: {FileName}", attachment.FileName);
                // The destination is directoryPath joined with the attachment's file name, so two
                // attachments sharing a name target the same path.
                var uploadAttachmentFileResult = Constants.IsWindows
                    ? await _reporterMessageClient.HubServerWindows.UploadAttachmentFile(attachment.FilePath,
                        Path.Combine(directoryPath, attachment.FileName))
                    : await _reporterMessageClient.HubServerMac.UploadAttachmentFile(attachment.FilePath,
                        Path.Combine(directoryPath, attachment.FileName));
                if (uploadAttachmentFileResult.Status != ObvotoHubResponseStatusEnum.Success)
                {
                    _logger.LogWarning(
                        "Failed to upload attachment file: {FileName}, response: {@Response}",
                        attachment.FileName, uploadAttachmentFileResult);
                    return uploadAttachmentFileResult;
                }
            }

            return new ObvotoHubResponse<bool>
            {
                Status = ObvotoHubResponseStatusEnum.Success,
                Result = true
            };
        }

        #endregion

        #region Cancel collect files

        /// <summary>
        /// Sets IsCancelled before asking the hub to cancel. Any command awaiting a hub call then
        /// sees the flag when its call returns and exits without reporting success or failure.
        /// </summary>
        [RelayCommand]
        private Task CancelCollectFiles()
        {
            _logger.LogInformation("User clicked on Cancel button");
            IsCancelled = true;

            return Constants.IsWindows
                ? _reporterMessageClient.HubServerWindows.CancelCurrentTask()
                : _reporterMessageClient.HubServerMac.CancelCurrentTask();
        }

        #endregion

        #region Go to summary screen

        [RelayCommand]
        private void GoToSummary()
        {
            _logger.LogInformation("User clicked on Go to Summary button");
            Navigate(ScreenCode.SummaryScreen);
        }

        #endregion

        #region Continue

        /// <summary>
        /// Shows the escalation question as a modal over the desktop window named Main, and
        /// ModalWindowClosing acts on the answer. Without a classic desktop lifetime or a Main
        /// window, it logs an error and shows nothing.
        /// </summary>
        [RelayCommand]
        private async Task Continue()
        {
            _logger.LogInformation("User clicked on Continue button");

            if (Avalonia.Controls.Design.IsDesignMode)
            {
                return;
            }

            if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
            {
                _logger.LogError("Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime");
                return;
            }

            var mainWindow = desktop.Windows.FirstOrDefault(x => x.Name is not null && x.Name.Equals("Main"));

            if (mainWindow == null)
            {
                _logger.LogError("Main window is null");
                return;
            }

            _logger.LogDebug("Opening Escalate Question dialog");
            var viewModel = Ioc.Default.GetRequiredService<EscalateQuestionViewModel>();
            var escalateQuestionWindow = new EscalateQuestionWindow()
            {
                DataContext = viewModel
            };

            //Register your child events...
            escalateQuestionWindow.Closing += ModalWindowClosing;


            // Awaits until the dialog closes; by then the Closing handler has already navigated.
            await escalateQuestionWindow.ShowDialog(mainWindow);
        }

        // when modal closing to redirect screen based on the user's choice
        private void ModalWindowClosing(object sender, WindowClosingEventArgs e)
        {
            // Reads the answer from the shared Confirm value in the UI Common Constants. No leads
            // to the support case update screen and Yes to the send suggestion screen, while no
            // value leaves the current screen.
            try
            {
                if (MiraDex.UI.Common.Constants.Confirm == null)
                {
                    return;
                }

                if (!MiraDex.UI.Common.Constants.Confirm.IsYesAction)
                {
                    _logger.LogInformation("User clicked on No Escalate button");
                    Navigate(ScreenCode.UpdatingSupportCaseScreen);
                }
                else
                {
                    _logger.LogInformation("User clicked on Escalate button");
                    Navigate(ScreenCode.SendSuggestionScreen);
                }
            }
            finally
            {
                // Runs even when there is no answer. The handler is removed before Close is
                // called, so closing the window from inside its own Closing event does not enter
                // this handler again.
                if (sender is Window window)
                {
                    window.Closing -= ModalWindowClosing;
                    Dispatcher.UIThread.Invoke(window.Close);
                }
            }
        }

        #endregion

        #region Start 3 minutes for progress bar

        /// <summary>
        /// Resets the percentage and starts the 1.8 s timer; at one point per tick the bar reaches
        /// 100 after 180 s.
        /// </summary>
        [RelayCommand]
        private void StartTimer()
        {
            _logger.LogInformation("Start 3 minutes for progress bar");

            UploadingPercentage = 0;
            _timer?.Start();
        }

        [RelayCommand]
        private void StopTimer()
        {
            _logger.LogInformation("Stop timer");

            _timer?.Stop();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the increment is posted
        /// to the UI thread where bound properties change.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.UIThread.InvokeAsync(() => UploadingPercentage++);
        }

        #endregion

        #region Save collected folder structure log

        /// <summary>
        /// Compares the support info folder with the snapshot in MemoryStorage and logs the deleted
        /// and added paths. It only logs, and it returns early when there is no snapshot, no folder
        /// path or no difference.
        /// </summary>
        [RelayCommand]
        private async Task SaveCollectedFolderStructureLog()
        {
            if (_memoryStorage.OriginFolderFolderStructures == null ||
                _memoryStorage.OriginFolderFolderStructures.Count == 0)
            {
                return;
            }

            var path = _memoryStorage.CurrentWorkingTempDirectory?.SupportInfoDirectoryPath ?? string.Empty;

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Level 0 marks the root folder's direct children.
            var current = await GetFilesAndFolders(path, 0, true);
            var (deletedItems, addedItems) =
                CompareFullPathDeep(_memoryStorage.OriginFolderFolderStructures, current.ToList());

            if (deletedItems.Count == 0 && addedItems.Count == 0)
            {
                _logger.LogInformation("No changes in collected folder structure");
                return;
            }

            _logger.LogInformation("Changes in collected folder structure detected");
            _logger.LogInformation("List of deleted items: " + JsonSerializer.Serialize(deletedItems));
            _logger.LogInformation("List of added items: " + JsonSerializer.Serialize(addedItems));
        }

        /// <summary>
        /// Flattens both trees into case-insensitive sets of full paths and returns the two set
        /// differences, reduced to their topmost paths. A null input gives two empty lists. E.g.
        /// deleting a folder logs holding two files reports only logs, not all three paths.
        /// </summary>
        private (List<string> deletedItems, List<string> addedItems) CompareFullPathDeep(
            List<FolderAndFileCombineModel> originFolderAndFileCombineModels,
            List<FolderAndFileCombineModel> folders)
        {
            if (originFolderAndFileCombineModels == null || folders == null)
            {
                return (new List<string>(), new List<string>());
            }

            var oldSet = new HashSet<string>(
                FlattenFullPaths(originFolderAndFileCombineModels),
                StringComparer.OrdinalIgnoreCase);

            var newSet = new HashSet<string>(
                FlattenFullPaths(folders),
                StringComparer.OrdinalIgnoreCase);

            // All deleted or added items, including subfolders
            var deletedAll = oldSet.Except(newSet, StringComparer.OrdinalIgnoreCase).ToList();
            var addedAll = newSet.Except(oldSet, StringComparer.OrdinalIgnoreCase).ToList();

            // Apply to filter out parent folders
            var deletedParents = CollapsePaths(deletedAll);
            var addedParents = CollapsePaths(addedAll);

            return (deletedParents, addedParents);
        }

        /// <summary>
        /// Walks depth-first and lazily: each folder's path comes before the paths of its sub
        /// items.
        /// </summary>
        private IEnumerable<string> FlattenFullPaths(IEnumerable<FolderAndFileCombineModel> items)
        {
            foreach (var item in items)
            {
                yield return item.FullPath;

                if (item.SubItems is { Count: > 0 })
                {
                    foreach (var sub in FlattenFullPaths(item.SubItems))
                    {
                        yield return sub;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only paths that have no kept ancestor. Sorting by length puts every parent before
        /// its children, and matching on the parent plus a separator stops a sibling such as logs2
        /// being taken as a child of logs. Each returned path keeps the leading separator added
        /// here.
        /// </summary>
        private List<string> CollapsePaths(IEnumerable<string> paths)
        {
            var sorted = paths
                .Select(p => Constants.PathSeparator + p) // Ensure path matching
                .OrderBy(p => p.Length)
                .ToList();

            var result = new List<string>();

            foreach (var path in sorted)
            {
                if (!result.Any(parent => path.StartsWith(parent + Constants.PathSeparator, StringComparison.OrdinalIgnoreCase)))
                {
                    result.Add(path); // Keep only parent paths
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a tree of the directory: folders first, each with its recursive byte size and its
        /// children at level + 1, then files with their size and type label. Folders here are
        /// marked not deletable, and files carry no sub items. An empty directory gives an empty
        /// collection.
        /// </summary>
        private async Task<ObservableCollection<FolderAndFileCombineModel>> GetFilesAndFolders(string path,
            int level, bool isParentCanDelete)
        {
            var output = new ObservableCollection<FolderAndFileCombineModel>();

            var fileEntries = Directory.GetFiles(path);
            var subDirectories = Directory.GetDirectories(path);
            if (fileEntries.Length == 0 && subDirectories.Length == 0)
            {
                return output;
            }

            foreach (var item in subDirectories)
            {
                var isCanDelete = false;
                var dirInfo = new DirectoryInfo(item);
                
                // The sum of every file below the folder is computed on a worker thread through
                // Task.Run; this walk covers subfolders that the recursion visits again.
                var size = await Task.Run(() => dirInfo.EnumerateFiles("*", SearchOption.AllDirectories)
                    .Sum(file => file.Length));

                output.Add(new FolderAndFileCombineModel(
                    dirInfo.Name,
                    size,
                    GetSizeLabel(size),
                    FileType.FileFolder,
                    item,
                    level,
                    true,
                    isCanDelete,
                    await GetFilesAndFolders(item, level + 1, isCanDelete)));
            }

            foreach (var fileName in fileEntries)
            {
                var file = new FileInfo(fileName);

                output.Add(new FolderAndFileCombineModel(file.Name, file.Length, GetSizeLabel(file.Length),
                    GetTypeFileName(file.Extension), fileName, level, false, false));
            }

            return output;
        }

        /// <summary>
        /// Maps a known extension constant to its display type. Any other extension, including the
        /// empty one of a file without an extension, is returned unchanged.
        /// </summary>
        private string GetTypeFileName(string extension)
        {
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

        /// <summary>
        /// Divides by 1024 while the rounded quotient is at least 1, then prints two decimals with
        /// the matching unit. Math.Round rounds halves to even, so 512 bytes stays "512 bytes",
        /// while 600 bytes becomes "0.59 KB" and 1536 becomes "1.5 KB".
        /// </summary>
        private string GetSizeLabel(double size)
        {
            var suffix = new List<string> { "bytes", "KB", "MB", "GB", "TB" };
            var iCount = 0;

            while (Math.Round(size / 1024) >= 1)
            {
                size /= 1024;
                iCount++;
            }

            return $"{Math.Round(size, 2)} {suffix[iCount]}";
        }

        #endregion
    }
}
