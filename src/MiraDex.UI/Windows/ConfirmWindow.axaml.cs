/*
 * Shows a yes/no confirmation dialog whose result is stored on the shared Constants.Confirm object
 * instead of being returned. While the window is open, it sets IsOverlay on the main window's
 * MainViewModel and clears it again on close. Yes marks the confirm as accepted and, for a
 * ViewFilesWindow owner, runs that owner's yes action before closing.
 */
using MiraDex.UI.Controls.Button;
using MiraDex.UI.ViewModels;
using System;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using MiraDex.UI.Common;

namespace MiraDex.UI.Windows;

/// <summary>
///     A confirm window control.
/// </summary>
public partial class ConfirmWindow : Window
{
    public ConfirmWindow()
    {
        InitializeComponent();
        Opened += ConfirmWindow_Opened;
        Closed += ConfirmWindow_Closed;
    }

    protected override void OnApplyTemplate(Avalonia.Controls.Primitives.TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // A default ConfirmViewModel is created only when the opener assigned no DataContext.
        if (DataContext == null)
        {
            ConfirmViewModel vm = new ConfirmViewModel();
            DataContext = vm;
        }

        if (Constants.Confirm == null) return;
        // The result is reset to No here, so closing without pressing Yes leaves it declined.
        Constants.Confirm.IsYesAction = false;
        // The Yes button uses the Danger style when the pending confirm is flagged dangerous, and
        // Primary otherwise.
        PART_YesButton.Variant = Constants.Confirm.IsDanger ? ObvotoButtonVariantEnum.Danger : ObvotoButtonVariantEnum.Primary;
    }

    private void ConfirmWindow_Closed(object? sender, EventArgs e)
    {
        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime
                desktopLifetime) return;
        if (desktopLifetime.MainWindow?.DataContext is not MainViewModel mainVm) return;
        mainVm.IsOverlay = false;
    }

    private void ConfirmWindow_Opened(object? sender, EventArgs e)
    {
        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime
                desktopLifetime) return;
        if (desktopLifetime.MainWindow?.DataContext is not MainViewModel mainVm) return;
        mainVm.IsOverlay = true;
    }

    private void CloseButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (Constants.Confirm == null) return;
        // Clearing the shared confirm, rather than setting IsYesAction to false, sets dismissal
        // apart from an explicit No.
        Constants.Confirm = null;
        Close();
    }

    private void NoButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (Constants.Confirm == null) return;
        Constants.Confirm.IsYesAction = false;
        Close();
    }

    private void YesButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (Constants.Confirm == null) return;
        Constants.Confirm.IsYesAction = true;
        // Only a ViewFilesWindow owner runs its action here; with any other owner the window just
        // closes with IsYesAction left true.
        if (Owner is ViewFilesWindow viewFilesWindow)
        {
            viewFilesWindow.ExecuteYesAction();
            Close();
        }
        else Close();
    }
}
