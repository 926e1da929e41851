/*
 * Final screen of the support-case flow: when its template is applied, it fills in the view
 * model's titles and button text from language resources, based on which finish path the view
 * model reports. The finish handler awaits cleanup of the temp directory and clears app state
 * before shutting down the desktop app. Tapping the subtitle copies the new case number to the
 * main window's clipboard and confirms this through the view model's message box command.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using MiraDex.Core;
using MiraDex.UI.Utils;
using MiraDex.UI.ViewModels;

namespace MiraDex.UI.Views;

public partial class UpdatingSupportCaseView : UserControl
{
    /// <summary>
    /// Set in OnApplyTemplate; it stays null if the DataContext was not this view model at that
    /// time, and then the tap handler does nothing.
    /// </summary>
    private UpdatingSupportCaseViewModel? _viewModel;

    public UpdatingSupportCaseView()
    {
        InitializeComponent();
    }

    protected override void OnApplyTemplate(Avalonia.Controls.Primitives.TemplateAppliedEventArgs e)
    {
        _viewModel = DataContext as UpdatingSupportCaseViewModel;

        if (_viewModel == null)
        {
            return;
        }

        _viewModel.FinishButtonText = Constants.IsWindows
            ? LanguageUtils.GetLanguageResource("FinishButtonText")
            : LanguageUtils.GetLanguageResource("QuitButtonText");

        // Reset first, so that only the report branch below turns it back on.
        _viewModel.IsFinishWithNoSuggestion = false;

        if (_viewModel.IsFinishWithoutEscalateAndSuggestion)
        {
            _viewModel.MainTitle = LanguageUtils.GetLanguageResource("UpdatingSupportCaseMainTitleRespectText");
            _viewModel.SubTitle = LanguageUtils.GetLanguageResource("UpdatingSupportCaseSubTitleRespectText");
        }
        else if (_viewModel.IsFinishWithEscalateAndSuggestion)
        {
            _viewModel.MainTitle = LanguageUtils.GetLanguageResource("UpdatingSupportCaseMainTitleFeedbackText");
            _viewModel.SubTitle = LanguageUtils.GetLanguageResource("UpdatingSupportCaseSubTitleFeedbackText");
        }
        else
        {
            _viewModel.MainTitle = LanguageUtils.GetLanguageResource("UpdatingSupportCaseMainTitleReportText");
            // The format resource's placeholder receives the new case number; only this branch
            // builds the display text.
            _viewModel.NewZendeskTicketDisplay = string.Format(LanguageUtils.GetLanguageResource("UpdatingSupportCaseSubTitleReportCenterText"), _viewModel.NewZendeskTicketNumber);
            _viewModel.IsFinishWithNoSuggestion = true;
        }

        base.OnApplyTemplate(e);
    }

    private async void Finish_OnClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is UpdatingSupportCaseViewModel viewModel)
        {
            // Awaited so the temp directory is cleaned before state is cleared and the app shuts
            // down.
            await viewModel.CleanTempDirectoryCommand.ExecuteAsync(null);

            AppStateUtil.Clear();
        }

        // Reached whatever the DataContext is, so on a desktop lifetime the button shuts the app
        // down even without the view model.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.Shutdown();
        }
    }

    private async void SubTitlle_Tapped(object? sender, TappedEventArgs e)
    {
        if (_viewModel == null) return;

        if (!string.IsNullOrWhiteSpace(_viewModel.NewZendeskTicketNumber))
        {
            try
            {
                if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime { MainWindow.Clipboard: { } clipboard })
                {
                    await clipboard.SetTextAsync(_viewModel.NewZendeskTicketNumber);

                    await _viewModel.DisplayMessageBoxCommand.ExecuteAsync(LanguageUtils.GetLanguageResource("UpdatingSupportCaseNewZendeskTicketNumberCopied"));
                }
            }
            catch (Exception exception)
            {
                // This is an async void handler, so nothing awaits it; clipboard or message-box
                // failures are caught here and only written to the console.
                Console.WriteLine(exception.Message);
            }
        }
    }
}
