using CommunityToolkit.Mvvm.ComponentModel;

namespace MiraDex.Upgrader.ViewModels;

/// <summary>
/// Shared base for view models, giving property change notification.
/// </summary>
public class ViewModelBase : ObservableObject
{
}
