/*
 * Code-behind for a dialog that asks about saving application state and dims the main window while
 * it is shown. Opening sets IsOverlay on the main window's MainViewModel, and closing clears it.
 * The discard and yes buttons run a command on the dialog's SaveAppStateQuestionViewModel and then
 * close. The no and close buttons only close.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
using MiraDex.UI.Controls.Button;
using MiraDex.UI.ViewModels;

namespace MiraDex.UI.Windows;

public partial class SaveAppStateQuestionWindow : Window
{
    public SaveAppStateQuestionWindow()
    {
        InitializeComponent();

        // Opened and Closed are paired so the overlay is cleared however the dialog closes,
        // whether through any button or the window frame.
        Opened += SaveAppStateQuestionWindow_Opened;
        Closed += SaveAppStateQuestionWindow_Closed;
    }

    private void SaveAppStateQuestionWindow_Closed(object? sender, EventArgs e)
    {
        // The match fails, and nothing changes, outside a classic desktop lifetime or when the
        // main window's DataContext is not a MainViewModel.
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime
            {
                MainWindow.DataContext: MainViewModel vm
            })
            return;
        vm.IsOverlay = false;
    }

    private void SaveAppStateQuestionWindow_Opened(object? sender, EventArgs e)
    {
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime
            {
                MainWindow.DataContext: MainViewModel vm
            })
            return;
        vm.IsOverlay = true;
    }

    #region Event Handlers

    private async void PART_DiscardButton_OnClick(object? sender, RoutedEventArgs e)
    {
        // Without the expected view model, the click does nothing and the dialog stays open.
        if (DataContext is not SaveAppStateQuestionViewModel vm)
            return;
        // The command is awaited, so the dialog closes only after the cache-clearing command
        // completes.
        await vm.ClearCacheCommand.ExecuteAsync(null);
        Close();
    }

    private void PART_NoButton_OnClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    private void PART_YesButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not SaveAppStateQuestionViewModel vm)
            return;
        // This command is invoked synchronously, and Close follows straight after it returns.
        vm.CloseApplicationCommand.Execute(null);
        Close();
    }

    private void PART_CloseButton_OnClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    #endregion Event Handlers
}
