/*
 * Exposes the shared Constants.Confirm model for binding, read once when the instance is built, or
 * an empty ConfirmModel if none is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MiraDex.UI.Common;
using MiraDex.UI.Models;

namespace MiraDex.UI.ViewModels;

public partial class ConfirmViewModel : ViewModelBase
{
    [ObservableProperty] private ConfirmModel _confirm = Constants.Confirm ?? new ConfirmModel();
}
