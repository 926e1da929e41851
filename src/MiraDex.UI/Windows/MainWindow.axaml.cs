using Avalonia.Controls;
using MiraDex.UI.ViewModels;

namespace MiraDex.UI.Windows;

/// <summary>
/// The app's window, named "Main" so the dialogs can find their owner. It shows MainView at the
/// 1280x721 the screens are laid out for.
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        Closing += MainWindow_Closing;
    }

    private void MainWindow_Closing(object? sender, WindowClosingEventArgs e)
    {
        // A close the user asks for goes through the update/save-state flow instead; the
        // Shutdown and Exit calls that flow ends with are programmatic and pass.
        if (e.IsProgrammatic || DataContext is not MainViewModel vm)
            return;
        e.Cancel = true;
        vm.UpdateApplicationCommand.Execute(null);
    }
}
