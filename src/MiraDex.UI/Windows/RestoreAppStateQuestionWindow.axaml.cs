/*
 * Shows a startup prompt that sets the main window's MainViewModel.IsOverlay while open and clears
 * it on close. Yes runs the dialog view model's LoadCacheCommand and No runs its
 * ClearCacheCommand. The close button runs neither command. All three buttons end in Close, which
 * raises Closed and resets the flag.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using MiraDex.UI.ViewModels;

namespace MiraDex.UI.Windows;

/// <summary>
///     Окно выбора начальных действий при включении программы
/// </summary>
public partial class RestoreAppStateQuestionWindow : Window
{
    /// <summary>
    ///     Конструктор окна
    /// </summary>
    public RestoreAppStateQuestionWindow()
    {
        InitializeComponent();
        // Pairing Opened with Closed means the overlay flag raised when the window appears is
        // lowered however it is closed.
        Opened += RestoreAppStateQuestionWindow_Opened;
        Closed += RestoreAppStateQuestionWindow_Closed;
    }

    private void RestoreAppStateQuestionWindow_Closed(object? sender, EventArgs e)
    {
        // With no desktop lifetime, no main window, or a DataContext that is not MainViewModel,
        // the flag is left untouched.
        if ((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?
            .MainWindow?.DataContext is not MainViewModel viewModel) return;

        viewModel.IsOverlay = false;
    }

    private void RestoreAppStateQuestionWindow_Opened(object? sender, EventArgs e)
    {
        if ((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?
            .MainWindow?.DataContext is not MainViewModel viewModel) return;

        viewModel.IsOverlay = true;
    }

    private void PART_YesButton_OnClick(object? sender, RoutedEventArgs e)
    {
        // If DataContext is another type, the window still closes without loading anything.
        if (DataContext is RestoreAppStateQuestionViewModel viewModel)
            viewModel.LoadCacheCommand.Execute(null);

        Close();
    }

    private void PART_NoButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is RestoreAppStateQuestionViewModel viewModel)
            viewModel.ClearCacheCommand.Execute(null);

        Close();
    }

    private void PART_CloseButton_OnClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
