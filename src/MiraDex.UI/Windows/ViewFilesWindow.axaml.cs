/*
 * Shows files and folders through a ViewFilesViewModel, passing button clicks and taps to that
 * view model's commands. Opening and closing the window switch the main window's overlay flag on
 * and off. Restore, remove, and close-with-deletions first ask the view model for a confirmation
 * keyed by ConfirmKey, and ExecuteYesAction later reads the shared confirm key to carry out that
 * action. The view model is picked up when the template is applied, so most handlers return
 * without acting before then.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using MiraDex.UI.ViewModels;

using MiraDex.UI.Common;
namespace MiraDex.UI.Windows;

/// <summary>
///     view all files and folders
/// </summary>
public partial class ViewFilesWindow : Window
{
    /// <summary>
    ///     view model
    /// </summary>
    private ViewFilesViewModel? _viewModel;

    public ViewFilesWindow()
    {
        InitializeComponent();
        // These handlers are attached in the constructor, so the main window's overlay stays set
        // for the whole time this window is open.
        Opened += ViewFilesWindow_Opened;
        Closed += ViewFilesWindow_Closed;
    }

    /// <summary>
    ///     execute yes action
    /// </summary>
    public void ExecuteYesAction()
    {
        if (_viewModel is null) return;

        // Confirm is shared state, so this must run after ShowConfirmDialogCommand has set it; a
        // null Confirm or any other key matches no case and does nothing.
        switch (Common.Constants.Confirm?.Key)
        {
            case ConfirmKey.DiscardChanges:
                Common.Constants.IsNoDeteledFileFolder = true;
                Close();
                break;
            case ConfirmKey.RestoreChanges:
                // The reload is started but not awaited, so this method returns before the data is
                // restored.
                _ = _viewModel.InitializeDataCommand.ExecuteAsync(null);
                break;
            case ConfirmKey.RemoveFileFolder:
                _viewModel.DeleteFolderOrFileCommand.Execute(null);
                break;
        }
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // A DataContext assigned from outside is kept, and a new view model is made only when none
        // exists; a DataContext of another type leaves _viewModel null.
        DataContext ??= new ViewFilesViewModel();
        _viewModel = DataContext as ViewFilesViewModel;

        InitializeData();
    }

    private void ViewFilesWindow_Closed(object? sender, EventArgs e)
    {
        // The overlay is cleared only when the desktop main window's DataContext is a
        // MainViewModel; otherwise nothing changes.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime
            {
                MainWindow.DataContext: MainViewModel mainViewModel
            })
            mainViewModel.IsOverlay = false;
    }

    private void ViewFilesWindow_Opened(object? sender, EventArgs e)
    {
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime
            {
                MainWindow.DataContext: MainViewModel mainViewModel
            })
            mainViewModel.IsOverlay = true;
    }

    private void InitializeData()
    {
        _viewModel?.InitializeDataCommand.Execute(null);
    }

    private void RestoreButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (_viewModel is null) return;
        _viewModel?.ShowConfirmDialogCommand.Execute(ConfirmKey.RestoreChanges);
    }

    private void SaveChangesButton_OnClick(object? sender, RoutedEventArgs e)
    {
        _viewModel?.SaveChangesCommand.Execute(null);
    }

    private void CloseButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (_viewModel is null) return;

        // Only pending deletions need confirmation; with none, the window closes at once.
        if (_viewModel.IsDeleted)
            _viewModel?.ShowConfirmDialogCommand.Execute(ConfirmKey.DiscardChanges);
        else
        {
            // The same flag is set as on the DiscardChanges path in ExecuteYesAction, before
            // closing.
            Common.Constants.IsNoDeteledFileFolder = true;
            _viewModel.CloseCommand.Execute(null);
        }
    }

    private void DeleteItemPanel_Tapped(object? sender, Avalonia.Input.TappedEventArgs e)
    {
        if (_viewModel is null) return;
        _viewModel?.ShowConfirmDialogCommand.Execute(ConfirmKey.RemoveFileFolder);
    }

    private void BrowseButton_OnClick(object? sender, RoutedEventArgs e)
    {
        _viewModel?.BrowseCommand.Execute(null);
    }
}
