/*
 * Runs a three-step application update inside a window and shows each step's progress on a row of
 * step indicators. When the window opens, it sets IsOverlay on the main window's MainViewModel and
 * starts the sequence, and closing the window clears IsOverlay again. The sequence runs the view
 * model's download, unzip and run-installer commands in that order. After each command it checks
 * IsUpdateApplicationFailed and stops at the first failure, with that step marked failed. Step
 * visuals move from reset to active, then to completed or failed, and the try-again button clears
 * the failure flag and restarts the run.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Media;
using MiraDex.UI.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace MiraDex.UI;

public partial class UpdateApplicationWindow : Window
{
    /// <summary>
    /// These brushes are static and shared by every window instance. The Set methods assign these
    /// same objects, while ResetAllSteps builds fresh brushes for the pending look.
    /// </summary>
    private static readonly SolidColorBrush ActiveBorderBrush = new(Color.Parse("#735CFF"));
    private static readonly SolidColorBrush ActiveBackground = new(Color.Parse("#1A735CFF"));
    private static readonly SolidColorBrush ActiveForeground = new(Color.Parse("#735CFF"));
    private static readonly SolidColorBrush CompletedBorderBrush = new(Color.Parse("#28C980"));
    private static readonly SolidColorBrush CompletedBackground = new(Color.Parse("#1A28C980"));
    private static readonly SolidColorBrush CompletedLineColor = new(Color.Parse("#28C980"));
    /// <summary>
    /// FailedBorderBrush also serves as the number foreground in SetStepFailed.
    /// </summary>
    private static readonly SolidColorBrush FailedBorderBrush = new(Color.Parse("#FF4D5E"));
    private static readonly SolidColorBrush FailedBackground = new(Color.Parse("#1AFF4D5E"));

    public UpdateApplicationWindow()
    {
        InitializeComponent();
        // The Opened handler starts the whole update run, and the Closed handler undoes the
        // overlay set on open.
        this.Opened += UpdateApplicationWindow_Opened;
        this.Closed += UpdateApplicationWindow_Closed;
    }

    private void UpdateApplicationWindow_Closed(object sender, EventArgs e)
    {
        // Returns with no effect when the app is not a classic desktop lifetime, has no main
        // window, or the main window's DataContext is not a MainViewModel.
        if (
            Application.Current?.ApplicationLifetime
                is not IClassicDesktopStyleApplicationLifetime desktop
            || desktop.MainWindow?.DataContext is not MainViewModel viewModel
        )
        {
            return;
        }

        viewModel.IsOverlay = false;
    }

    private void UpdateApplicationWindow_Opened(object sender, EventArgs e)
    {
        // This is the same guard as the Closed handler, but here an early return also means
        // ExecuteProcess never starts, so the steps stay as the XAML defines them.
        if (
            Application.Current?.ApplicationLifetime
                is not IClassicDesktopStyleApplicationLifetime desktop
            || desktop.MainWindow?.DataContext is not MainViewModel viewModel
        )
        {
            return;
        }

        viewModel.IsOverlay = true;

        ExecuteProcess();
    }

    /// <summary>
    /// This method is async void so event handlers can start it without waiting. It returns at once
    /// if the DataContext is not an UpdateApplicationViewModel. Each step follows one pattern: mark
    /// it active, await the command, then read IsUpdateApplicationFailed to choose failed (and
    /// stop) or completed.
    /// </summary>
    private async void ExecuteProcess()
    {
        if (DataContext is not UpdateApplicationViewModel viewModel)
            return;

        // Resetting first lets a retry start from the pending look. For example, after step 2
        // failed, its failed circle and step 1's check are cleared before step 1 turns active
        // again.
        ResetAllSteps();

        SetStepActive(1);
        await viewModel.DownloadInstallerCommand.ExecuteAsync(null);
        if (viewModel.IsUpdateApplicationFailed)
        {
            // On failure, later steps are left pending and dimmed, and the window stays open.
            SetStepFailed(1);
            return;
        }
        SetStepCompleted(1);
        // Holds the completed state on screen for 300 ms before the next step turns active.
        await Task.Delay(300);

        SetStepActive(2);
        await viewModel.UnzipInstallerCommand.ExecuteAsync(null);
        if (viewModel.IsUpdateApplicationFailed)
        {
            SetStepFailed(2);
            return;
        }
        SetStepCompleted(2);
        await Task.Delay(300);

        SetStepActive(3);
        await viewModel.RunInstallerCommand.ExecuteAsync(null);
        if (viewModel.IsUpdateApplicationFailed)
        {
            SetStepFailed(3);
            return;
        }
        SetStepCompleted(3);

        // After step 3 completes, the window waits one second and then closes, which fires Closed
        // and clears IsOverlay.
        await Task.Delay(1000);
        Close();
    }

    /// <summary>
    /// Puts all three steps in the pending state. Step 1 is at full opacity and steps 2 and 3 are
    /// dimmed to 0.4 until SetStepActive raises them. Numbers are shown, checks and rings are
    /// hidden, and status text comes from the UpdateApplicationPendingStatusText resource. If that
    /// resource is missing or not a string, the as-cast leaves the text null.
    /// </summary>
    private void ResetAllSteps()
    {
        // Step 1
        PART_Step1Grid.Opacity = 1.0;
        PART_Step1Circle.BorderBrush = new SolidColorBrush(
            Color.Parse("#414141"),
            1
        );
        PART_Step1Circle.Background = Brushes.Transparent;
        PART_Step1Number.IsVisible = true;
        PART_Step1Number.Foreground = new SolidColorBrush(
            Color.Parse("#646464"),
            1
        );
        PART_Step1Check.IsVisible = false;
        PART_Step1Ring.IsVisible = false;
        PART_Step1Ring.IsIndeterminate = false;
        PART_Step1StatusCheck.IsVisible = false;
        PART_Step1Status.Text =
            this.FindResource("UpdateApplicationPendingStatusText") as string;
        PART_ConnectorLine1.Background = new SolidColorBrush(
            Color.Parse("#343641"),
            1
        );

        // Step 2
        PART_Step2Grid.Opacity = 0.4;
        PART_Step2Circle.BorderBrush = new SolidColorBrush(
            Color.Parse("#414141"),
            1
        );
        PART_Step2Circle.Background = Brushes.Transparent;
        PART_Step2Number.IsVisible = true;
        PART_Step2Number.Foreground = new SolidColorBrush(
            Color.Parse("#646464"),
            1
        );
        PART_Step2Check.IsVisible = false;
        PART_Step2Ring.IsVisible = false;
        PART_Step2Ring.IsIndeterminate = false;
        PART_Step2StatusCheck.IsVisible = false;
        PART_Step2Status.Text =
            this.FindResource("UpdateApplicationPendingStatusText") as string;
        PART_ConnectorLine2.Background = new SolidColorBrush(
            Color.Parse("#343641"),
            1
        );

        // Step 3
        PART_Step3Grid.Opacity = 0.4;
        PART_Step3Circle.BorderBrush = new SolidColorBrush(
            Color.Parse("#414141"),
            1
        );
        PART_Step3Circle.Background = Brushes.Transparent;
        PART_Step3Number.IsVisible = true;
        PART_Step3Number.Foreground = new SolidColorBrush(
            Color.Parse("#646464"),
            1
        );
        PART_Step3Check.IsVisible = false;
        PART_Step3Ring.IsVisible = false;
        PART_Step3Ring.IsIndeterminate = false;
        PART_Step3StatusCheck.IsVisible = false;
        // Only step 3 has a failed icon, so only it is hidden here and shown in SetStepFailed.
        PART_Step3FailedIcon.IsVisible = false;
        PART_Step3Status.Text =
            this.FindResource("UpdateApplicationPendingStatusText") as string;
    }

    /// <summary>
    /// Raises a step to full opacity, applies the active brushes, starts the indeterminate ring and
    /// sets a literal status text. A step number outside 1 to 3 falls to default and changes
    /// nothing.
    /// </summary>
    private void SetStepActive(int step)
    {
        switch (step)
        {
            case 1:
                PART_Step1Grid.Opacity = 1.0;
                PART_Step1Circle.BorderBrush = ActiveBorderBrush;
                PART_Step1Circle.Background = ActiveBackground;
                PART_Step1Number.Foreground = ActiveForeground;
                PART_Step1Ring.IsVisible = true;
                PART_Step1Ring.IsIndeterminate = true;
                PART_Step1Status.Text = "Downloading...";
                break;
            case 2:
                PART_Step2Grid.Opacity = 1.0;
                PART_Step2Circle.BorderBrush = ActiveBorderBrush;
                PART_Step2Circle.Background = ActiveBackground;
                PART_Step2Number.Foreground = ActiveForeground;
                PART_Step2Ring.IsVisible = true;
                PART_Step2Ring.IsIndeterminate = true;
                PART_Step2Status.Text = "Preparing...";
                break;
            case 3:
                PART_Step3Grid.Opacity = 1.0;
                PART_Step3Circle.BorderBrush = ActiveBorderBrush;
                PART_Step3Circle.Background = ActiveBackground;
                PART_Step3Number.Foreground = ActiveForeground;
                PART_Step3Ring.IsVisible = true;
                PART_Step3Ring.IsIndeterminate = true;
                PART_Step3Status.Text = "Installing...";
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Swaps the number for a check, stops the ring and sets the
    /// UpdateApplicationCompletedStatusText resource as the status. For steps 1 and 2 it also
    /// colours the connector line with the same index.
    /// </summary>
    private void SetStepCompleted(int step)
    {
        switch (step)
        {
            case 1:
                PART_Step1Circle.BorderBrush = CompletedBorderBrush;
                PART_Step1Circle.Background = CompletedBackground;
                PART_Step1Number.IsVisible = false;
                PART_Step1Check.IsVisible = true;
                PART_Step1Ring.IsVisible = false;
                PART_Step1Ring.IsIndeterminate = false;
                PART_Step1StatusCheck.IsVisible = true;
                PART_Step1Status.Text =
                    this.FindResource("UpdateApplicationCompletedStatusText")
                    as string;
                PART_ConnectorLine1.Background = CompletedLineColor;
                break;
            case 2:
                PART_Step2Circle.BorderBrush = CompletedBorderBrush;
                PART_Step2Circle.Background = CompletedBackground;
                PART_Step2Number.IsVisible = false;
                PART_Step2Check.IsVisible = true;
                PART_Step2Ring.IsVisible = false;
                PART_Step2Ring.IsIndeterminate = false;
                PART_Step2StatusCheck.IsVisible = true;
                PART_Step2Status.Text =
                    this.FindResource("UpdateApplicationCompletedStatusText")
                    as string;
                PART_ConnectorLine2.Background = CompletedLineColor;
                break;
            case 3:
                PART_Step3Circle.BorderBrush = CompletedBorderBrush;
                PART_Step3Circle.Background = CompletedBackground;
                PART_Step3Number.IsVisible = false;
                PART_Step3Check.IsVisible = true;
                PART_Step3Ring.IsVisible = false;
                PART_Step3Ring.IsIndeterminate = false;
                PART_Step3StatusCheck.IsVisible = true;
                PART_Step3Status.Text =
                    this.FindResource("UpdateApplicationCompletedStatusText")
                    as string;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Marks a step failed by changing only the circle, the number colour and the ring. The status
    /// text keeps what SetStepActive set, so a failed step 2 still reads "Preparing...".
    /// </summary>
    private void SetStepFailed(int step)
    {
        switch (step)
        {
            case 1:
                PART_Step1Circle.BorderBrush = FailedBorderBrush;
                PART_Step1Circle.Background = FailedBackground;
                PART_Step1Number.Foreground = FailedBorderBrush;
                PART_Step1Ring.IsVisible = false;
                PART_Step1Ring.IsIndeterminate = false;
                break;
            case 2:
                PART_Step2Circle.BorderBrush = FailedBorderBrush;
                PART_Step2Circle.Background = FailedBackground;
                PART_Step2Number.Foreground = FailedBorderBrush;
                PART_Step2Ring.IsVisible = false;
                PART_Step2Ring.IsIndeterminate = false;
                break;
            case 3:
                PART_Step3Circle.BorderBrush = FailedBorderBrush;
                PART_Step3Circle.Background = FailedBackground;
                PART_Step3Number.Foreground = FailedBorderBrush;
                PART_Step3Ring.IsVisible = false;
                PART_Step3Ring.IsIndeterminate = false;
                PART_Step3FailedIcon.IsVisible = true;
                break;

            default:
                break;
        }
    }

    private void PART_CloseObvotoButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// ExecuteProcess treats this flag as the failure signal after each command, so it is cleared
    /// before the run restarts from step 1.
    /// </summary>
    private void PART_TryAgainObvotoButton_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is not UpdateApplicationViewModel viewModel)
            return;

        viewModel.IsUpdateApplicationFailed = false;

        ExecuteProcess();
    }
}
