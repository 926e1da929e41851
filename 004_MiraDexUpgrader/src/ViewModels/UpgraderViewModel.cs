using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MiraDex.UI.Enums;
using MiraDex.Upgrader.Common;
using MiraDex.Upgrader.Enums;

namespace MiraDex.Upgrader.ViewModels
{
    public partial class UpgraderViewModel : ViewModelBase
    {
        /// <summary>
        /// Initial text shown before any step reports, so the window never opens blank.
        /// </summary>
        [ObservablePropertyAttribute]
        private string _statusText = localization.Checking_for_updates;
        
        [ObservablePropertyAttribute]
        private bool _isUpdateFailed = false;
        
        // Binding property for current update step state
        [ObservablePropertyAttribute]
        private UpdateStepState _waitForAppCloseState = UpdateStepState.InProgress;
        
        /// <summary>
        /// Only the first step starts InProgress; download and run stay Idle until the step before
        /// them moves on.
        /// </summary>
        [ObservablePropertyAttribute]
        private UpdateStepState _downloadInstallerState  = UpdateStepState.Idle;
        
        [ObservablePropertyAttribute]
        private UpdateStepState _runInstallerState  = UpdateStepState.Idle;
        
        [ObservablePropertyAttribute]
        private string? _waitForAppCloseStatusText;
        
        [ObservablePropertyAttribute]
        private string? _downloadInstallerStatusText;
        
        [ObservablePropertyAttribute]
        private string? _runInstallerStatusText;
        
        /// <summary>
        /// Set alongside IsUpdateFailed to mark which of the three steps failed.
        /// </summary>
        [ObservablePropertyAttribute]
        private int _failedStepIndex;

        
    }
}
