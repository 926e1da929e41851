/*
 * Opens screens the way the app does and checks the named template parts under them. A view model
 * from the test's service provider goes through ViewLocator, and the built view is placed in a
 * shown headless window. The collecting-files test first initialises the reporter client, then
 * pumps the UI dispatcher in a bounded loop because its results arrive asynchronously. The other
 * two tests work on the opened view directly, awaiting only the storage lookup for the dropped
 * file. The UiTest base class ends the services after each test, so each test gets its own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.SimpleRouter;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using MiraDex.Core.WebSocket;
using MiraDex.Tests.Service;
using MiraDex.UI;
using MiraDex.UI.Controls.DropZone;
using MiraDex.UI.Controls.Progress;
using MiraDex.UI.Controls.TextBlock;
using MiraDex.UI.Controls.Textarea;
using MiraDex.UI.ViewModels;
using MiraDex.UI.Views;
using Xunit;

namespace MiraDex.Tests.UI;

/// <summary>
/// Screens opened as the router shows them (ViewLocator sets the view model): the template parts
/// their code looks up are there and do their work.
/// </summary>
[Collection(ServiceTestCollection.Name)]
public class ScreenPartsTests : UiTest
{
    private static T Get<T>() where T : notnull => UiTestApp.Provider.GetRequiredService<T>();

    /// <summary>
    /// The window has the main window's 1280 by 721 size, so layout runs at the app's size. It is
    /// shown so the view joins a visual tree and its templates apply before parts are looked up.
    /// </summary>
    private static Control Open(ViewModelBase viewModel)
    {
        var view = new ViewLocator().Build(viewModel)!;
        new Window { Width = 1280, Height = 721, Content = view }.Show();
        return view;
    }

    /// <summary>
    /// Single throws when no descendant or more than one descendant has the name, so each lookup
    /// also asserts that the part exists exactly once.
    /// </summary>
    private static T Part<T>(Visual control, string name) where T : Control =>
        control.GetVisualDescendants().OfType<T>().Single(x => x.Name == name);

    [AvaloniaFact]
    public async Task CollectingFiles_starts_collecting_when_opened_and_its_progress_shows_every_group_done()
    {
        Assert.True(await Get<IReporterMessageClient>().Initialize());
        var router = Get<HistoryRouter<ViewModelBase>>();
        var viewModel = router.GoTo<CollectingFilesViewModel>();
        var progress = Open(viewModel).GetVisualDescendants().OfType<ObvotoParallelProgress>().Single();

        // The client hands the hub's progress reports to the screen apart from the call's answer, so
        // the last of them may show after the screen has moved on.
        var progressText = Part<ObvotoTextBlock>(progress, "PART_ProgressText");
        // Polls for at most 300 rounds of 100 ms, about 30 seconds. Each round runs queued
        // dispatcher jobs so that reports and navigation take effect. Both conditions must hold,
        // because the router can reach case selection before the last report sets 100%.
        for (var i = 0; i < 300 && (router.CurrentViewModel is not CaseSelectionViewModel || progressText.Text != "100%"); i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(100);
        }

        Assert.IsType<CaseSelectionViewModel>(router.CurrentViewModel);
        // The expected ring count and the tasks text follow the group count the view model ended
        // with. With 4 groups, the text must read "4 of 4 tasks completed".
        var groups = viewModel.DictionaryGroupState.Count;
        Assert.Equal(groups, Part<StackPanel>(progress, "PART_Container").GetVisualDescendants().OfType<ObvotoProgressRing>().Count());
        Assert.Equal("100%", progressText.Text);
        Assert.Equal($"{groups} of {groups} tasks completed", Part<ObvotoTextBlock>(progress, "PART_TasksText").Text);
        Assert.Equal(100, Part<ObvotoProgressBar>(progress, "PART_ProgressBar").Value);
    }

    [AvaloniaFact]
    public void AnalysisResult_builds_a_row_for_each_suggestion_with_text_and_splits_a_repeated_link_in_order()
    {
        var viewModel = Get<AnalysisResultViewModel>();
        // The first suggestion is empty and the second holds the same link twice. This covers both
        // skipping empty text and splitting on a repeated match.
        viewModel.Suggestions = [new() { Suggestion = "" }, new() { Suggestion = "See [Guide](https://guide.test/a), then [Guide](https://guide.test/a) again" }];
        var view = Open(viewModel);
        // Runs the work the view queued while opening, so the panel is filled before it is read.
        Dispatcher.UIThread.RunJobs();

        // Two suggestions but one row: the suggestion with empty text gets none.
        Assert.Single(Part<StackPanel>(view, "PART_SuggestionStackPanel").Children);
        var suggestion = viewModel.Suggestions[1];
        // Five pieces in source order, with the link text twice as its own piece, show that the
        // second match is neither merged with the first nor dropped.
        Assert.Equal(["See ", "Guide", ", then ", "Guide", " again"], suggestion.ContentSuggestions.Select(x => x.Content));
        // The chips replace the row at Index, so it is the row's position, not the list's.
        Assert.Equal(0, suggestion.Index);
    }

    [AvaloniaFact]
    public async Task TicketDescription_text_areas_resize_by_their_thumb_and_the_drop_zone_title_names_a_refused_file()
    {
        var viewModel = Get<TicketDescriptionViewModel>();
        // The view opens on an empty description.
        viewModel.TicketDescription = new();
        var view = Open(viewModel);

        var description = view.FindControl<ObvotoTextarea>("DescriptionTextBox")!;
        // Exactly three text areas in this view have a resize thumb in their template.
        Assert.Equal(3, view.GetVisualDescendants().OfType<ObvotoTextarea>().Count(x => x.GetVisualDescendants().OfType<Thumb>().Any(t => t.Name == "PART_Thumb")));
        // A downward drag of 30 pixels on the thumb must leave the description area 131 high.
        Part<Thumb>(description, "PART_Thumb").RaiseEvent(new VectorEventArgs { RoutedEvent = Thumb.DragDeltaEvent, Vector = new Vector(0, 30) });
        Assert.Equal(131, description.Height);

        var dropZone = view.FindControl<ObvotoDropZone>("AttachmentDropZone")!;
        var title = Part<ObvotoTextBlock>(dropZone, "PART_TitleText");
        Assert.Equal(view.FindResource("DropZoneTitleText"), title.Text);
        // A real file in a new temp folder, so the storage provider can resolve its path to a
        // storage item. Its .exe name is one the drop zone must refuse.
        var file = Path.Combine(Directory.CreateTempSubdirectory("drop-").FullName, "tool.exe");
        File.WriteAllText(file, "x");
        var data = new DataObject();
        data.Set(DataFormats.Files, new[] { await TopLevel.GetTopLevel(view)!.StorageProvider.TryGetFileFromPathAsync(new Uri(file)) });
        // Raising Drop on the zone itself runs its drop handling without a pointer drag.
        dropZone.RaiseEvent(new DragEventArgs(DragDrop.DropEvent, data, dropZone, default, KeyModifiers.None));

        // The title shows the file name followed by the refusal text from resources, and the
        // refused file is not added to the items.
        Assert.Equal($"tool.exe {view.FindResource("DropZoneCouldNotUploadText")}", title.Text);
        Assert.Empty(dropZone.Items);
    }
}
