/*
 * Shared base for view models, giving them change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MiraDex.UI.ViewModels;

public class ViewModelBase : ObservableObject
{
}
