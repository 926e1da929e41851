/*
 * Shows a toast that closes itself about 1.1 seconds after construction, or earlier through its
 * close button, and tears down its timer when it closes.
 */
using MiraDex.UI.ViewModels;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using System.Timers;

namespace MiraDex.UI.Windows;

public partial class ToastWindow : Window
{
    private readonly System.Timers.Timer _timer;
    private ToastViewModel? _viewModel;
    
    public ToastWindow()
    {
        InitializeComponent();

        // Elapsed is raised off the UI thread, every 1100 ms until the timer is stopped.
        _timer = new System.Timers.Timer(1100);
        _timer.Elapsed += Timer_Elapsed;
        _timer.Start();
    }

    protected override void OnApplyTemplate(Avalonia.Controls.Primitives.TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        if (DataContext is null)
        {
            DataContext = new ToastViewModel();
        }
        _viewModel = DataContext as ToastViewModel;
    }

    private void Timer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        // Window methods must run on the UI thread, so Close goes through the dispatcher.
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            Close();
        });
    }

    protected override void OnClosed(System.EventArgs e)
    {
        // Stopping first keeps later ticks from queuing Close on a window that is already closed.
        _timer.Stop();
        _timer.Elapsed -= Timer_Elapsed;
        _timer.Dispose();
        base.OnClosed(e);
    }

    private void CloseButton_Click(object? sender, RoutedEventArgs e)
    {
        // The button does nothing unless OnApplyTemplate found a ToastViewModel as the
        // DataContext.
        if (_viewModel is null)
        {
            return;
        }
        
        Close();
    }
}
