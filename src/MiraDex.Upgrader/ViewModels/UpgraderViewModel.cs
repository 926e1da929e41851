using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Upgrader.Common;

namespace MiraDex.Upgrader.ViewModels
{
    public partial class UpgraderViewModel : ViewModelBase
    {
        /// <summary>
        /// Initial text shown before any step reports, so the window never opens blank.
        /// </summary>
        [ObservablePropertyAttribute]
        private string _statusText = localization.Checking_for_updates;
        
        /// <summary>
        /// Drives whether the close option is shown to the user after a step fails.
        /// </summary>
        [ObservablePropertyAttribute]
        private bool _isUpdateFailed = false;
        
        // Binding property for current update step state
        [ObservablePropertyAttribute]
        private StepState _waitForAppCloseState = StepState.Active;
        
        /// <summary>
        /// Only the first step starts Active; download and run stay Pending until the step before
        /// them moves on.
        /// </summary>
        [ObservablePropertyAttribute]
        private StepState _downloadInstallerState  = StepState.Pending;
        
        [ObservablePropertyAttribute]
        private StepState _runInstallerState  = StepState.Pending;
        
        [ObservablePropertyAttribute]
        private string _waitForAppCloseStatusText = "Pending";
        
        [ObservablePropertyAttribute]
        private string _downloadInstallerStatusText = "Pending";
        
        [ObservablePropertyAttribute]
        private string _runInstallerStatusText = "Pending";
        
        /// <summary>
        /// Set alongside IsUpdateFailed to mark which of the three steps failed.
        /// Reset to zero by ResetSteps; UpgraderWindow.SetStepFailed sets the failed step.
        /// </summary>
        [ObservablePropertyAttribute]
        private int _failedStepIndex;

        
    }
}
