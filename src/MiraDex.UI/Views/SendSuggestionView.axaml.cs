using Avalonia.Controls;
using Avalonia.Interactivity;
using MiraDex.UI.ViewModels;
using MiraDex.UI.Controls.Button;
using MiraDex.UI.Controls.Progress;
using MiraDex.UI.Controls.TextBlock;
using MiraDex.UI.Utils;
using System.Threading.Tasks;

using MiraDex.UI.Common;
namespace MiraDex.UI.Views;

public partial class SendSuggestionView : Avalonia.Controls.UserControl
{
    /// <summary>
    /// The current ViewModel associated with this view.
    /// </summary>
    private SendSuggestionViewModel? _viewModel;

    /// <summary>
    /// Initializes a new instance of the SendSuggestionView class.
    /// </summary>
    public SendSuggestionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Handles the event triggered when a control is loaded into the visual or logical tree. Overrides the default behavior to perform custom initialization logic, including setting up the initial state of the component and invoking the logic to send voted suggestions.
    /// </summary>
    /// <param name="e">
    /// The event data from the loaded event, which provides relevant context. This includes the sender object and its routed event.
    /// </param>
    protected override async void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        // If DataContext is not a SendSuggestionViewModel when loaded, nothing is sent and both
        // buttons do nothing.
        _viewModel = DataContext as SendSuggestionViewModel;

        await SendVotedSuggestions();
    }

    /// <summary>
    /// Event handler for the cancel button click event in the suggestion view.
    /// </summary>
    /// <param name="sender">The source object that triggered the event.</param>
    /// <param name="e">The routed event args containing the event data.</param>
    private void CancelButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (_viewModel is null)
        {
            return;
        }

        _viewModel.IsSending = false;
        // Cancelling only clears the flag; the submit already running is still awaited to
        // completion.
        PART_CancelButton.IsEnabled = false;
    }

    /// <summary>
    /// Handles the click event for the "Try Again" button in the view, triggering an action
    /// to re-send the voted suggestions.
    /// </summary>
    /// <param name="sender">The source of the event, typically the "Try Again" button.</param>
    /// <param name="e">Information about the routed event.</param>
    private async void TryAgainButton_OnClick(object? sender, RoutedEventArgs e)
    {
        await SendVotedSuggestions();
    }

    /// <summary>
    /// Sends the user's voted suggestions and handles the interface updates and behavior based on the result of the send operation.
    /// </summary>
    /// <returns>
    /// A task representing the asynchronous operation.
    /// </returns>
    private async Task SendVotedSuggestions()
    {
        if (_viewModel is null)
        {
            return;
        }

        // Set before the submit starts so that a cancel click during the await can flip it and be
        // seen by the check after it.
        _viewModel.IsSending = true;
        PART_Progress.IsVisible = true;
        PART_CancelButton.IsVisible = true;
        // Resets the failure state so that a retry starts with the same visuals as the first
        // attempt.
        PART_TryAgainButton.IsVisible = false;
        PART_SendingText.Color = ObvotoTextBlockColorEnum.Secondary;
        _viewModel.MainTitle = LanguageUtils.GetLanguageResource("AnalysisResultSendSuggestionMainTitleText");
        _viewModel.SubTitle = LanguageUtils.GetLanguageResource("AnalysisResultSendSuggestionSuggestionSubTitleText");

        await _viewModel.SubmitCommand.ExecuteAsync(null);

        // IsSending is false here either because the cancel handler cleared it during the awaited
        // submit or because the submit itself cleared it, and both cases take the "EE" route.
        if (!_viewModel.IsSending)
        {
            _viewModel.NavigateCommand.Execute(ScreenCode.SummaryScreen);

            return;
        }

        // Escalation is checked only while IsSending is still true, so a cancel always wins over
        // escalation.
        if (_viewModel.IsSendEscalate)
        {
            _viewModel.NavigateCommand.Execute(ScreenCode.UpdatingSupportCaseScreen);

            return;
        }

        // Any remaining outcome counts as a failure: progress and cancel are hidden and the retry
        // button is offered.
        PART_Progress.IsVisible = false;
        PART_SendingText.Color = ObvotoTextBlockColorEnum.Negative;
        PART_CancelButton.IsVisible = false;
        PART_TryAgainButton.IsVisible = true;
        _viewModel.MainTitle = LanguageUtils.GetLanguageResource("AnalysisResultMainTitleErrorText");
        _viewModel.SubTitle = LanguageUtils.GetLanguageResource("AnalysisResultSubTitleErrorText");
    }
}
