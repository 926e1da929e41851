/*
 * Exposes one bindable text label, empty by default, for a toast view.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MiraDex.UI.ViewModels
{
    public partial class ToastViewModel : ViewModelBase
    {
        [ObservableProperty]
        private string _label = string.Empty;
    }
}
