/*
 * Runs a three-step upgrade when the window opens: wait for the app to close, download the
 * installer, then run it. ExecuteProcess calls the view model's commands in that fixed order, and
 * around each one it sets the view model's step state and status text and toggles the step's named
 * controls. After each command it reads IsUpdateFailed; on failure it stores the failing step
 * number (1 to 3) and repaints a separate failed timeline, then stops. If all three succeed it
 * runs ExitCommand; the two buttons either end the process or rerun the whole sequence.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using MiraDex.Upgrader.Common;
using MiraDex.Upgrader.ViewModels;

namespace MiraDex.Upgrader.Windows;

public partial class UpgraderWindow : Window
{
    /// <summary>
    /// The sequence starts without being awaited, because ExecuteProcess is async void.
    /// </summary>
    private void UpgraderWindow_Opened(object? sender, EventArgs e)
    {
        ExecuteProcess();
    }

    /// <summary>
    /// Each step is marked active before its command runs and completed only after the command
    /// returns without IsUpdateFailed set. The first failure ends the method, so later steps never
    /// start.
    /// </summary>
    private async void ExecuteProcess()
    {
        // With no UpgraderViewModel in DataContext, the method returns before touching any step or
        // control.
        var viewModel = DataContext as UpgraderViewModel;
        if (viewModel is null)
            return;

        // Both the view model steps and the controls are reset first, so a retry after a failure
        // starts from a clean timeline rather than from the previous run's checks and rings.
        viewModel.ResetSteps();
        ResetProgressUI();

        SetWaitForAppCloseActive(viewModel);
        // The number passed to SetStepFailed is this step's position in the sequence: 1 here, 2
        // after the download, 3 after the installer. UpdateFailedTimeline relies on that
        // numbering.
        await viewModel.ExecuteUpgradeCommand.ExecuteAsync(null);
        if (viewModel.IsUpdateFailed)
        {
            SetStepFailed(viewModel, 1);
            return;
        }
        SetWaitForAppCloseCompleted(viewModel);
        // The completed state stays on screen for 300 ms before the next step turns active.
        await Task.Delay(300);

        SetDownloadInstallerActive(viewModel);
        await viewModel.DownloadInstallerCommand.ExecuteAsync(null);
        if (viewModel.IsUpdateFailed)
        {
            SetStepFailed(viewModel, 2);
            return;
        }
        SetDownloadInstallerCompleted(viewModel);
        await Task.Delay(300);

        SetRunInstallerActive(viewModel);
        await viewModel.RunInstallerCommand.ExecuteAsync(null);
        if (viewModel.IsUpdateFailed)
        {
            SetStepFailed(viewModel, 3);
            return;
        }
        SetRunInstallerCompleted(viewModel);
        await Task.Delay(500);

        // Reached only when all three commands finished with IsUpdateFailed false, after a 500 ms
        // pause.
        await viewModel.ExitCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Puts every step back to idle: step number shown, checks hidden, rings hidden and stopped. It
    /// also hides step 1's badge, zeroes and hides the download bar, and hides step 3's failed
    /// icon. The failed-timeline controls are left alone, because UpdateFailedTimeline repaints
    /// those itself.
    /// </summary>
    private void ResetProgressUI()
    {
        PART_WaitForAppCloseNumber.IsVisible = true;
        PART_WaitForAppCloseCheck.IsVisible = false;
        PART_WaitForAppCloseRing.IsVisible = false;
        PART_WaitForAppCloseRing.IsIndeterminate = false;
        PART_WaitForAppCloseStatusCheck.IsVisible = false;
        PART_WaitForAppCloseBadge.IsVisible = false;

        PART_DownloadInstallerNumber.IsVisible = true;
        PART_DownloadInstallerCheck.IsVisible = false;
        PART_DownloadInstallerRing.IsVisible = false;
        PART_DownloadInstallerRing.IsIndeterminate = false;
        PART_DownloadInstallerStatusCheck.IsVisible = false;
        PART_DownloadProgressBar.IsVisible = false;
        PART_DownloadProgressBar.Value = 0;

        PART_RunInstallerNumber.IsVisible = true;
        PART_RunInstallerCheck.IsVisible = false;
        PART_RunInstallerRing.IsVisible = false;
        PART_RunInstallerRing.IsIndeterminate = false;
        PART_RunInstallerStatusCheck.IsVisible = false;
        PART_RunInstallerFailedIcon.IsVisible = false;
    }

    /// <summary>
    /// Starts the indeterminate ring and shows the badge. Both stay visible until
    /// SetWaitForAppCloseCompleted hides them.
    /// </summary>
    private void SetWaitForAppCloseActive(UpgraderViewModel vm)
    {
        vm.WaitForAppCloseState = StepState.Active;
        vm.WaitForAppCloseStatusText = "Please finish any remaining tasks";
        PART_WaitForAppCloseRing.IsVisible = true;
        PART_WaitForAppCloseRing.IsIndeterminate = true;
        PART_WaitForAppCloseBadge.IsVisible = true;
    }

    /// <summary>
    /// Swaps the step number for a check mark and stops the ring, which reverses what
    /// SetWaitForAppCloseActive turned on.
    /// </summary>
    private void SetWaitForAppCloseCompleted(UpgraderViewModel vm)
    {
        vm.WaitForAppCloseState = StepState.Completed;
        vm.WaitForAppCloseStatusText = "Completed";
        PART_WaitForAppCloseRing.IsVisible = false;
        PART_WaitForAppCloseRing.IsIndeterminate = false;
        PART_WaitForAppCloseBadge.IsVisible = false;
        PART_WaitForAppCloseNumber.IsVisible = false;
        PART_WaitForAppCloseCheck.IsVisible = true;
        PART_WaitForAppCloseStatusCheck.IsVisible = true;
    }

    /// <summary>
    /// The progress bar runs indeterminate, so the Value of 0 set during reset is not shown as
    /// progress.
    /// </summary>
    private void SetDownloadInstallerActive(UpgraderViewModel vm)
    {
        vm.DownloadInstallerState = StepState.Active;
        vm.DownloadInstallerStatusText = "Downloading...";
        PART_DownloadInstallerRing.IsVisible = true;
        PART_DownloadInstallerRing.IsIndeterminate = true;
        PART_DownloadProgressBar.IsVisible = true;
        PART_DownloadProgressBar.IsIndeterminate = true;
    }

    /// <summary>
    /// Hides the ring and the progress bar and replaces the number with a check.
    /// </summary>
    private void SetDownloadInstallerCompleted(UpgraderViewModel vm)
    {
        vm.DownloadInstallerState = StepState.Completed;
        vm.DownloadInstallerStatusText = "Download complete";
        PART_DownloadInstallerRing.IsVisible = false;
        PART_DownloadInstallerRing.IsIndeterminate = false;
        PART_DownloadProgressBar.IsVisible = false;
        PART_DownloadInstallerNumber.IsVisible = false;
        PART_DownloadInstallerCheck.IsVisible = true;
        PART_DownloadInstallerStatusCheck.IsVisible = true;
    }

    /// <summary>
    /// Unlike the download step, installing shows only the ring, with no progress bar.
    /// </summary>
    private void SetRunInstallerActive(UpgraderViewModel vm)
    {
        vm.RunInstallerState = StepState.Active;
        vm.RunInstallerStatusText = "Installing...";
        PART_RunInstallerRing.IsVisible = true;
        PART_RunInstallerRing.IsIndeterminate = true;
    }

    /// <summary>
    /// Shows step 3 as done just before the 500 ms pause and the exit command.
    /// </summary>
    private void SetRunInstallerCompleted(UpgraderViewModel vm)
    {
        vm.RunInstallerState = StepState.Completed;
        vm.RunInstallerStatusText = "Completed";
        PART_RunInstallerRing.IsVisible = false;
        PART_RunInstallerRing.IsIndeterminate = false;
        PART_RunInstallerNumber.IsVisible = false;
        PART_RunInstallerCheck.IsVisible = true;
        PART_RunInstallerStatusCheck.IsVisible = true;
    }

    /// <summary>
    /// failedStep is 1-based and must be 1, 2 or 3 for UpdateFailedTimeline to paint a sensible
    /// timeline.
    /// </summary>
    private void SetStepFailed(UpgraderViewModel vm, int failedStep)
    {
        vm.FailedStepIndex = failedStep;
        UpdateFailedTimeline(vm, failedStep);
    }

    /// <summary>
    /// First restores the parts a previous failure may have changed: full opacity, grey connectors
    /// and a visible red warning icon on step 3. Then each step is painted as completed if it comes
    /// before failedStep, failed if it equals it, and pending if it comes after. For example,
    /// failedStep 2 gives step 1 a check and a green first connector, step 2 red with "Download
    /// failed", and step 3 pending at 0.4 opacity with a grey second connector.
    /// </summary>
    private void UpdateFailedTimeline(UpgraderViewModel vm, int failedStep)
    {
        // Opacity must be restored here because an earlier failure at step 1 or 2 left these grids
        // dimmed to 0.4.
        PART_FailedStep2Grid.Opacity = 1.0;
        PART_FailedStep3Grid.Opacity = 1.0;

        PART_FailedConnectorLine1.Background = new Avalonia.Media.SolidColorBrush(
            Avalonia.Media.Color.Parse("#27272A"));
        PART_FailedConnectorLine2.Background = new Avalonia.Media.SolidColorBrush(
            Avalonia.Media.Color.Parse("#27272A"));

        // Reset step 3 status icon
        PART_FailedRunInstallerStatusIcon.IsVisible = true;
        // When step 3 is the failed step, nothing further changes it, so this warning icon is what
        // it shows.
        PART_FailedRunInstallerStatusIcon.Data =
            this.FindResource("IconWarning_M_Outlined") as string;
        PART_FailedRunInstallerStatusIcon.Foreground = new Avalonia.Media.SolidColorBrush(
            Avalonia.Media.Color.Parse("#F87171"));

        // Step 1: Wait for App Close
        if (failedStep > 1)
        {
            // Completed step - show check
            PART_FailedWaitForAppCloseCheck.IsVisible = true;
            PART_FailedWaitForAppCloseNumber.IsVisible = false;
        }
        else
        {
            // Failed step - show red circle with number inside
            PART_FailedWaitForAppCloseCheck.IsVisible = false;
            // This branch also covers any failedStep of 1 or less, because step 1 has no pending
            // case.
            PART_FailedWaitForAppCloseNumber.IsVisible = true;
            PART_FailedWaitForAppCloseNumber.Foreground = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#FF4D5E"));
            PART_FailedWaitForAppCloseCircle.BorderBrush = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#FF4D5E"));
            PART_FailedWaitForAppCloseCircle.Background = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#1AFF4D5E"));
            PART_FailedWaitForAppCloseStatus.Text = "Failed";
            PART_FailedWaitForAppCloseStatusIcon.Data =
                this.FindResource("IconWarning_M_Outlined") as string;
            PART_FailedWaitForAppCloseStatusIcon.Foreground = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#FF4D5E"));
        }

        // Step 2: Download Installer
        if (failedStep > 2)
        {
            // Completed step - show check
            PART_FailedDownloadInstallerCheck.IsVisible = true;
            PART_FailedDownloadInstallerNumber.IsVisible = false;
        }
        else if (failedStep == 2)
        {
            // Failed step - show red circle with number inside
            PART_FailedDownloadInstallerCheck.IsVisible = false;
            // Red number, border and tinted fill mark step 2 as the step that failed.
            PART_FailedDownloadInstallerNumber.IsVisible = true;
            PART_FailedDownloadInstallerNumber.Foreground = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#FF4D5E"));
            PART_FailedDownloadInstallerCircle.BorderBrush = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#FF4D5E"));
            PART_FailedDownloadInstallerCircle.Background = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#1AFF4D5E"));
            PART_FailedDownloadInstallerStatus.Text = "Download failed";
            PART_FailedDownloadInstallerStatusIcon.Data =
                this.FindResource("IconWarning_M_Outlined") as string;
            PART_FailedDownloadInstallerStatusIcon.Foreground = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#FF4D5E"));
        }
        else
        {
            // Pending step - show number inside circle
            PART_FailedDownloadInstallerCheck.IsVisible = false;
            // Pending when failedStep is 1, so the download never started.
            PART_FailedDownloadInstallerNumber.IsVisible = true;
            PART_FailedDownloadInstallerCircle.BorderBrush = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#414141"));
            PART_FailedDownloadInstallerCircle.Background = Avalonia.Media.Brushes.Transparent;
            PART_FailedDownloadInstallerStatus.Text = "Pending";
            PART_FailedDownloadInstallerStatusIcon.IsVisible = false;
            PART_FailedStep2Grid.Opacity = 0.4;
        }

        // Step 3: Run Installer
        if (failedStep < 3)
        {
            // For failedStep 1 or 2, step 3 never ran. It is greyed out and the warning icon set
            // at the top is hidden again.
            PART_FailedRunInstallerNumber.Foreground = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#646464"));
            PART_FailedRunInstallerCircle.BorderBrush = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#414141"));
            PART_FailedRunInstallerCircle.Background = Avalonia.Media.Brushes.Transparent;
            PART_FailedRunInstallerStatus.Text = "Pending";
            PART_FailedRunInstallerStatusIcon.IsVisible = false;
            PART_FailedStep3Grid.Opacity = 0.4;
        }

        // Update connector lines based on failed step
        if (failedStep > 1)
        {
            // The first connector joins steps 1 and 2 and turns green only once step 1 has
            // completed. The second connector does the same for step 2.
            PART_FailedConnectorLine1.Background = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#28C980"));
        }
        if (failedStep > 2)
        {
            PART_FailedConnectorLine2.Background = new Avalonia.Media.SolidColorBrush(
                Avalonia.Media.Color.Parse("#28C980"));
        }
    }

    private void PART_CloseObvotoButton_Click(object? sender, RoutedEventArgs e)
    {
        // Ends the process at once with exit code 0, without running the view model's ExitCommand.
        Environment.Exit(0);
    }

    private void PART_TryAgainObvotoButton_Click(object? sender, RoutedEventArgs e)
    {
        // Retry runs all three steps again from step 1, including any that had already completed.
        ExecuteProcess();
    }
}
