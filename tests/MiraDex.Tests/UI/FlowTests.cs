/*
 * Runs the desktop report flow through view models resolved from the UI test app's provider,
 * against the same running service and support server the service tests use, which is why it joins
 * their collection. Collect and UploadAndWait replay the first screens' commands in order. They
 * leave the working temp folder, the upload request and the suggestions in MemoryStorage, where
 * the later screens read them. Tests that need controls, drop events or view resources show the
 * view in a headless window, and StoragePath supplies dropped files that answer only their path.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.SimpleRouter;
using Microsoft.Extensions.DependencyInjection;
using MiraDex.Core;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.WebSocket;
using MiraDex.Tests.Service;
using MiraDex.UI.Common;
using MiraDex.UI.Controls.DropZone;
using MiraDex.UI.Models;
using MiraDex.UI.ViewModels;
using MiraDex.UI.Views;
using Xunit;
using Constants = MiraDex.Core.Constants;

namespace MiraDex.Tests.UI;

/// <summary>
/// The report flow through the view models 001's DependencyInjection builds, against the running
/// service and the support stand-in (jobs 2-9 of the desktop app).
/// </summary>
[Collection(ServiceTestCollection.Name)]
public class FlowTests(ServiceFixture service) : UiTest
{
    /// <summary>
    /// Screens hand data to each other through MemoryStorage, so the tests rely on it resolving to
    /// the same instance on every call.
    /// </summary>
    private static T Get<T>() where T : notnull => UiTestApp.Provider.GetRequiredService<T>();

    private static MemoryStorage Storage => Get<MemoryStorage>();

    /// <summary>
    /// Initializes the client, runs collection to completion and returns the working temp folder
    /// the view model stored. Later steps and cleanup checks start from that folder.
    /// </summary>
    private static async Task<CreateTempDirectoryUseCaseResponse> Collect()
    {
        Assert.True(await Get<IReporterMessageClient>().Initialize());
        var viewModel = Get<CollectingFilesViewModel>();
        await viewModel.CollectFilesCommand.ExecuteAsync(null);
        Assert.True(viewModel.IsCollectFileSuccess);
        return Storage.CurrentWorkingTempDirectory;
    }

    private static TicketDescriptionDataModel Ticket(params string[] attachments) => new()
    {
        Email = "user@example.test", Subject = "No sound", Description = "The mixer is silent", ProductTypeLabel = "Audio",
        Attachments = new(attachments.Select(x => new ObvotoDropZoneItemModel { FileName = Path.GetFileName(x), FilePath = x }))
    };

    // Upload and wait as its view runs it; returns the screen's view model.
    private static async Task<UploadAndWaitViewModel> UploadAndWait(TicketDescriptionDataModel ticket)
    {
        // The three commands run in screen order, and each step's flag is asserted before the next
        // starts, so a failure points at the step that broke.
        var viewModel = Get<UploadAndWaitViewModel>();
        viewModel.TicketDescription = ticket;
        await viewModel.PreparingCommand.ExecuteAsync(null);
        Assert.True(viewModel.IsPreparingSuccess);
        await viewModel.UploadFilesToAnalyzerCommand.ExecuteAsync(null);
        Assert.True(viewModel.IsSendingSuccess);
        await viewModel.GetAnalysisSuggestionCommand.ExecuteAsync(null);
        Assert.True(viewModel.IsAnalyzingSuccess);
        return viewModel;
    }

    [AvaloniaFact]
    public async Task CollectFiles_sends_the_platform_states_and_leaves_the_zip_and_working_folder()
    {
        Assert.True(await Get<IReporterMessageClient>().Initialize());
        var viewModel = Get<CollectingFilesViewModel>();
        var steps = new ConcurrentQueue<CollectStateEnum>();
        // Each report's state is queued so it can be compared with the card states afterwards.
        viewModel.UpdateProgressEvent += report => steps.Enqueue(report.AdditionContent);

        await viewModel.CollectFilesCommand.ExecuteAsync(null);

        Assert.True(viewModel.IsCollectFileSuccess);
        var temp = Storage.CurrentWorkingTempDirectory;
        Assert.StartsWith(Constants.MacTempDirectory, temp.SupportInfoDirectoryPath);
        Assert.NotEmpty(Directory.GetFiles(temp.SupportInfoDirectoryPath!, "*", SearchOption.AllDirectories));
        using (var zip = ZipFile.OpenRead(temp.SupportInfoZipFilePath!))
            Assert.NotEmpty(zip.Entries);
        // Every state of every card is reported once, the zip last.
        await Task.Delay(500);
        // Both sides are sorted, so the order the events arrived in does not matter, while a
        // missing or doubled state still changes the sequence.
        Assert.Equal(viewModel.DictionaryGroupState.Values.SelectMany(x => x).Order(), steps.Order());
        Assert.Equal(CollectGroupEnum.ZipFiles, viewModel.DictionaryGroupState.Keys.Last());
        Assert.Equal(100, viewModel.CollectFilesPercentage);
    }

    [AvaloniaFact]
    public async Task CancelCollectFiles_stops_the_run_and_keeps_no_working_folder()
    {
        Assert.True(await Get<IReporterMessageClient>().Initialize());
        var viewModel = Get<CollectingFilesViewModel>();

        // The run is started without being awaited, so the cancel goes out while collection is
        // under way. Awaiting the run afterwards lets it finish before the checks.
        var run = viewModel.CollectFilesCommand.ExecuteAsync(null);
        await viewModel.CancelCollectFilesCommand.ExecuteAsync(null);
        await run;

        Assert.False(viewModel.IsCollectFileSuccess);
        Assert.Null(Storage.CurrentWorkingTempDirectory);
    }

    [AvaloniaFact]
    public async Task CaseSelection_shows_the_zip_size_and_the_ticket_card_opens_the_form_with_a_ticket()
    {
        await Collect();
        var caseSelection = Get<CaseSelectionViewModel>();

        await caseSelection.UpdateSupportInfoFileSizeCommand.ExecuteAsync(null);
        // The size text is a number with optional decimals and a unit of bytes, KB or MB, for
        // example "2.4 MB".
        Assert.Matches(@"^\d+(\.\d+)? (bytes|KB|MB)$", caseSelection.SupportInfoFileSize);

        // Navigating with this key makes the ticket form current with IsHaveATicket set.
        caseSelection.NavigateCommand.Execute("DD-001");
        Assert.True(Assert.IsType<TicketDescriptionViewModel>(Get<HistoryRouter<ViewModelBase>>().CurrentViewModel).IsHaveATicket);
    }

    /// <summary>
    /// Each row gives whether a ticket is claimed, the two texts typed and the expected error.
    /// "Short" and "Invalid" are ticket-number errors, "Email" is an address error, and null means
    /// Continue is enabled.
    /// </summary>
    [AvaloniaTheory]
    [InlineData(true, "12345", "", "Short")]
    [InlineData(true, "12345abcde", "", "Invalid")]
    [InlineData(true, "0123456789", "", null)]
    [InlineData(false, "", "user@", "Email")]
    [InlineData(false, "", "user@example.test", null)]
    public void TicketDescription_checks_the_ticket_number_and_email_before_Continue(bool hasTicket, string ticketNumber, string email, string? error)
    {
        var viewModel = Get<TicketDescriptionViewModel>();
        viewModel.IsHaveATicket = hasTicket;
        viewModel.TicketDescription = new() { Subject = "Subject", Description = "Description" };
        var view = new TicketDescriptionView { DataContext = viewModel };
        // The view is shown in a window so that its named controls and resources resolve.
        new Window { Content = view }.Show();

        foreach (var (name, text) in new[] { ("ZendeskTicketNumberTextBox", ticketNumber), ("EmailTextBox", email) })
        {
            var box = view.FindControl<TextBox>(name)!;
            box.Text = text;
            // Validation runs on focus loss, so each box gets its text and then a raised LostFocus
            // event, as when the user tabs away.
            box.RaiseEvent(new RoutedEventArgs(InputElement.LostFocusEvent));
        }

        Assert.Equal(error is "Short" or "Invalid", viewModel.IsErrorZendeskTicketNumber);
        Assert.Equal(error == "Email", viewModel.IsErrorEmail);
        Assert.Equal(error is null, viewModel.IsEnableContinueButton);
        // The ticket error message comes from the view's resources, with the error kind forming
        // the middle of the resource key.
        if (error is "Short" or "Invalid")
            Assert.Equal(view.FindResource($"TicketDescriptionZendeskTicketNumber{error}ErrorText"), viewModel.MessageErrorZendeskTicketNumber);
    }

    [AvaloniaFact]
    public void TicketDescription_drop_zone_takes_allowed_files_once_and_hands_them_to_the_form()
    {
        var viewModel = Get<TicketDescriptionViewModel>();
        viewModel.TicketDescription = new();
        var view = new TicketDescriptionView { DataContext = viewModel };
        new Window { Content = view }.Show();
        var folder = Directory.CreateTempSubdirectory("drop-").FullName;
        // The helper writes a file of the given size filled with one byte value. The fill lets
        // equal-sized files differ in content.
        string File(string name, int size, byte fill = 1)
        {
            var path = Path.Combine(folder, name);
            System.IO.File.WriteAllBytes(path, Enumerable.Repeat(fill, size).ToArray());
            return path;
        }

        // same-as-a.txt has the same ten bytes as a.log. tool.exe is refused by its type, and
        // big.txt is one byte over 10 MB. n3 to n12 are ten distinct images, and after a.log only
        // n3 to n11 fit, bringing the list to ten.
        var files = new[] { File("a.log", 10), Directory.CreateDirectory(Path.Combine(folder, "sub")).FullName, File("same-as-a.txt", 10), File("tool.exe", 10), File("big.txt", 10 * 1024 * 1024 + 1, 2) }
            .Concat(Enumerable.Range(3, 10).Select(i => File($"n{i}.png", 10, (byte)i))).ToList();
        var data = new DataObject();
        data.Set(DataFormats.Files, files.Select(StoragePath.Of).ToList());
        var dropZone = view.FindControl<ObvotoDropZone>("AttachmentDropZone")!;
        // The drop is raised directly on the zone, with a default position and no key modifiers.
        dropZone.RaiseEvent(new DragEventArgs(DragDrop.DropEvent, data, dropZone, default, KeyModifiers.None));

        // The folder, the duplicate, the type, the size and the eleventh file are refused; the form gets the rest.
        Assert.Equal(["a.log", .. Enumerable.Range(3, 9).Select(i => $"n{i}.png")], dropZone.Items.Select(x => x.FileName));
        // IsError stays set after a drop in which any file was refused.
        Assert.True(dropZone.IsError);
        Assert.Equal(dropZone.Items.Select(x => x.FilePath), viewModel.TicketDescription.Attachments.Select(x => x.FilePath));
    }

    [AvaloniaFact]
    public async Task ViewFiles_deletes_restores_and_saves_changes_in_the_collected_folder()
    {
        var temp = await Collect();
        // A known 100,000-byte file is added to the collected folder to give a definite item to
        // delete.
        var sentinel = Path.Combine(temp.SupportInfoDirectoryPath!, "remove-me.log");
        await File.WriteAllTextAsync(sentinel, new string('x', 100_000));
        var viewFiles = new ViewFilesViewModel { CurrentWorkingTempDirectory = temp };
        await viewFiles.InitializeDataCommand.ExecuteAsync(null);

        viewFiles.ItemSelected = viewFiles.Folders.Single(x => x.FullPath == sentinel);
        // Deleting only marks the item: it leaves the list, but re-initializing reloads it from
        // disk and clears the deleted state.
        await viewFiles.DeleteFolderOrFileCommand.ExecuteAsync(null);
        Assert.DoesNotContain(viewFiles.Folders, x => x.FullPath == sentinel);
        await viewFiles.InitializeDataCommand.ExecuteAsync(null);
        Assert.Contains(viewFiles.Folders, x => x.FullPath == sentinel);
        Assert.False(viewFiles.IsDeleted);

        viewFiles.ItemSelected = viewFiles.Folders.Single(x => x.FullPath == sentinel);
        await viewFiles.DeleteFolderOrFileCommand.ExecuteAsync(null);
        // SaveChanges applies the pending deletions to disk and empties the deleted list.
        await viewFiles.SaveChangesCommand.ExecuteAsync(null);
        Assert.False(File.Exists(sentinel));
        Assert.Empty(viewFiles.ListItemDeleted);
    }

    [AvaloniaFact]
    public async Task UploadAndWait_uploads_both_zips_and_ends_with_the_suggestions_in_MemoryStorage()
    {
        await Collect();
        var attachment = Path.Combine(Directory.CreateTempSubdirectory("att-").FullName, "screen.png");
        await File.WriteAllTextAsync(attachment, "png");

        var viewModel = await UploadAndWait(Ticket(attachment));

        // The upload's id travels with the request that get-status, escalate and worked suggestions send.
        Assert.Equal(viewModel.GetUploadUrlResponse.TimestampId, Storage.GetUploadUrlRequest.TimestampId);
        // Suggestions carry a prefix naming the zip they came from, and the attachment's file name
        // shows up in the attachment suggestions.
        Assert.Contains(Storage.Suggestions, x => x.Suggestion!.StartsWith("SupportInfo_"));
        Assert.Contains(Storage.Suggestions, x => x.Suggestion!.StartsWith("Attachments_") && x.Suggestion.Contains("screen.png"));
    }

    [AvaloniaTheory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task AnalysisResult_escalates_with_a_ticket_number_or_sends_worked_suggestions(bool escalate)
    {
        await Collect();
        await UploadAndWait(Ticket());
        var viewModel = Get<AnalysisResultViewModel>();
        viewModel.Suggestions = Storage.Suggestions;
        viewModel.IsEscalate = escalate;
        // Escalation sends no worked suggestions; otherwise the first stored suggestion is marked
        // as worked.
        viewModel.WorkedSuggestions = escalate ? [] : [Storage.Suggestions[0].Suggestion!];
        viewModel.IsSending = true;

        await viewModel.SubmitCommand.ExecuteAsync(null);

        Assert.True(viewModel.IsResponseSuccess);
        // Only escalation yields a numeric new ticket number.
        Assert.Equal(escalate, long.TryParse(viewModel.NewZendeskTicketNumber, out _));
        // Navigating hands the ticket number to the final screen, which must show the same value.
        viewModel.NavigateCommand.Execute(true);
        var finish = Assert.IsType<UpdatingSupportCaseViewModel>(Get<HistoryRouter<ViewModelBase>>().CurrentViewModel);
        Assert.Equal(viewModel.NewZendeskTicketNumber, finish.NewZendeskTicketNumber);
    }

    [AvaloniaFact]
    public async Task SendSuggestion_escalates_and_Finish_clears_the_temp_folder()
    {
        var temp = await Collect();
        await UploadAndWait(Ticket());
        var viewModel = Get<SendSuggestionViewModel>();
        viewModel.IsSending = true;

        await viewModel.SubmitCommand.ExecuteAsync(null);

        Assert.True(viewModel.IsSendEscalate);
        Assert.True(long.TryParse(viewModel.NewZendeskTicketNumber, out _));
        await Get<UpdatingSupportCaseViewModel>().CleanTempDirectoryCommand.ExecuteAsync(null);
        // The final screen's cleanup removes the whole working temp folder, not just its contents.
        Assert.False(Directory.Exists(temp.BaseDirectoryPath));
    }

    [AvaloniaFact]
    public async Task UpdateApplication_downloads_and_unpacks_the_installer_the_check_offers()
    {
        // The stand-in offers its version (9.8.7.6) while the installer is in its folder; the service tests put the same one there.
        var installer = Path.Combine(service.InstallersDirectory, "MiraDex_9.8.7.6_macOS.zip");
        // Update mode creates the zip if it is missing, and the entry is added only when absent,
        // so the zip works whether or not the service tests already built it.
        using (var zip = ZipFile.Open(installer, ZipArchiveMode.Update))
            _ = zip.GetEntry("MiraDexInstaller.app/Contents/Info.plist") ?? zip.CreateEntry("MiraDexInstaller.app/Contents/Info.plist");
        Assert.True(await Get<IReporterMessageClient>().Initialize());
        var check = await Get<IReporterMessageClient>().HubServerMac.GetUpdateInformation();
        // The check's result is put into storage by hand, because the update screen reads its
        // target version from there.
        Storage.VersionInfomationApplication = check.Result;
        var viewModel = Get<UpdateApplicationViewModel>();
        Assert.Equal("9.8.7.6", viewModel.TargetVersion);

        await viewModel.DownloadInstallerCommand.ExecuteAsync(null);
        await viewModel.UnzipInstallerCommand.ExecuteAsync(null);
        Assert.False(viewModel.IsUpdateApplicationFailed);
        // The installer unpacks into the app's own update folder, so the plist is checked there.
        Assert.True(File.Exists(Path.Combine(Constants.MacUpdateDirectory, "MiraDexInstaller.app", "Contents", "Info.plist")));
        // The installer zip is removed so that later update checks do not find it.
        File.Delete(installer);
    }

    [AvaloniaFact]
    public void A_restart_offers_the_saved_screen_and_restores_it_with_its_state()
    {
        Get<MainViewModel>();
        var summary = Get<HistoryRouter<ViewModelBase>>().GoTo<SummaryViewModel>();
        summary.TicketDescription = Ticket();
        summary.IsHaveATicket = true;

        // A second main view model, created directly, stands for the restart and opens on the home
        // screen.
        var home = Assert.IsType<HomeScreenViewModel>(ActivatorUtilities.CreateInstance<MainViewModel>(UiTestApp.Provider).Content);
        // EE is the key the home screen reports for the saved summary screen.
        Assert.Equal("EE", home.LastScreen);
        var restore = Get<RestoreAppStateQuestionViewModel>();
        restore.LastScreen = home.LastScreen;
        restore.LoadCacheCommand.Execute(null);

        var restored = Assert.IsType<SummaryViewModel>(Get<HistoryRouter<ViewModelBase>>().CurrentViewModel);
        // The restored screen is a new instance that still carries the e-mail and ticket flag, so
        // its state came from what was saved and not from the old object.
        Assert.NotSame(summary, restored);
        Assert.Equal(("user@example.test", true), (restored.TicketDescription.Email, restored.IsHaveATicket));
    }

    [AvaloniaFact]
    public async Task Discard_of_the_SaveState_question_clears_the_saved_screen_and_the_temp_folder()
    {
        var temp = await Collect();
        Get<MainViewModel>();
        Get<HistoryRouter<ViewModelBase>>().GoTo<SummaryViewModel>();

        // Discarding at the save question deletes the working temp folder and forgets the saved
        // screen, so a fresh main view model's home screen offers nothing to restore.
        await Get<SaveAppStateQuestionViewModel>().ClearCacheCommand.ExecuteAsync(null);

        Assert.False(Directory.Exists(temp.BaseDirectoryPath));
        var home = Assert.IsType<HomeScreenViewModel>(ActivatorUtilities.CreateInstance<MainViewModel>(UiTestApp.Provider).Content);
        Assert.Empty(home.LastScreen);
    }
}

/// <summary>A dropped file as the drop zone reads it: only its path.</summary>
public class StoragePath : DispatchProxy
{
    private Uri _path = null!;

    /// <summary>
    /// DispatchProxy builds an object implementing IStorageFile whose every member call goes to
    /// Invoke. The path is kept as a Uri on that proxy.
    /// </summary>
    public static IStorageItem Of(string path)
    {
        var item = Create<IStorageFile, StoragePath>();
        ((StoragePath)(object)item)._path = new Uri(path);
        return item;
    }

    /// <summary>
    /// Only the Path getter answers; any other member throws NotSupportedException naming it, so a
    /// drop handler that reads more than the path fails at once.
    /// </summary>
    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
        targetMethod?.Name == "get_Path" ? _path : throw new NotSupportedException(targetMethod?.Name);
}
