/*
 * Shows a yes/no question, storing the answer in the shared Constants.Confirm object and setting
 * the main view model's IsOverlay flag while the window is open. Applying the template creates a
 * fresh Confirm, Yes and No set IsYesAction before closing, and the close button leaves Confirm
 * null.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using MiraDex.UI.Common;
using MiraDex.UI.Models;
using MiraDex.UI.ViewModels;

namespace MiraDex.UI.Windows;

public partial class EscalateQuestionWindow : Window
{
    public EscalateQuestionWindow()
    {
        this.InitializeComponent();
        this.Opened += this.EscalateQuestionWindow_Opened;
        this.Closed += this.EscalateQuestionWindow_Closed;
    }

    protected override void OnApplyTemplate(Avalonia.Controls.Primitives.TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // A new object replaces any answer left from an earlier dialog.
        Constants.Confirm = new();
    }

    #region Event
    private void EscalateQuestionWindow_Closed(object? sender, EventArgs e)
    {
        // The overlay changes only under a desktop lifetime whose main window is bound to
        // MainViewModel; otherwise nothing happens.
        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop ||
            desktop.MainWindow?.DataContext is not MainViewModel mainVM)
        {
            return;
        }

        mainVM.IsOverlay = false;
    }

    private void EscalateQuestionWindow_Opened(object? sender, EventArgs e)
    {
        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop ||
            desktop.MainWindow?.DataContext is not MainViewModel mainVM)
        {
            return;
        }

        mainVM.IsOverlay = true;
    }

    private void PART_YesButton_OnClick(object? sender, RoutedEventArgs e)
    {
        // If Confirm is already null, the window stays open and no answer is recorded.
        if (Constants.Confirm == null)
        {
            return;
        }

        Constants.Confirm.IsYesAction = true;
        this.Close();
    }

    private void PART_NoButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (Constants.Confirm == null)
        {
            return;
        }

        Constants.Confirm.IsYesAction = false;
        this.Close();
    }

    private void PART_CloseButton_OnClick(object? sender, RoutedEventArgs e)
    {
        // A null Confirm means no answer, unlike a stored false from No.
        Constants.Confirm = null;
        this.Close();
    }
    #endregion
}
