/*
 * Code-behind for the home screen. When loaded, it runs the view model's update check; its buttons
 * open help or policy pages in the system's default handler or ask the view model to navigate.
 * Hovering the panel shows a tooltip, and leaving it starts a timer that hides the tooltip 400 ms
 * later unless the pointer returns.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using MiraDex.UI.Controls.Button;
using MiraDex.UI.ViewModels;
using System.Diagnostics;
using MiraDex.Core;

namespace MiraDex.UI.Views
{
public partial class HomeScreenView : UserControl
    {
        const string UrlHelpWin = "https://help.vendor.example/articles/windows-reporter-utility";
        const string UrlHelpMac = "https://help.vendor.example/articles/mac-reporter-utility";
        
        #region Callback Timers

        /// <summary>
        /// Delay in milliseconds between the pointer leaving the panel and the tooltip hiding.
        /// </summary>
        private const int ResetStatusTimerInterval = 400;
        private readonly System.Timers.Timer _resetStatusTimer;

        #endregion

        public HomeScreenView()
        {
            InitializeComponent();

            _resetStatusTimer = new System.Timers.Timer(ResetStatusTimerInterval);
            _resetStatusTimer.Elapsed += ResetStatusTimerOnElapsed;
        }

        /// <summary>
        /// The update check runs only when the DataContext is a HomeScreenViewModel; any other
        /// context does nothing.
        /// </summary>
        protected override async void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);

            if (DataContext is HomeScreenViewModel viewModel)
            {
                await viewModel.CheckUpdateCommand.ExecuteAsync(null);
            }
        }
        
        private void PrivacyPolicyButton_OnClick(object? sender, RoutedEventArgs e)
        {
            if (sender is not ObvotoHyperlinkButton obvotoHyperlinkButton) return;

            // UseShellExecute lets the operating system open the URL with its default handler.
            Process.Start(new ProcessStartInfo { UseShellExecute = true, FileName = obvotoHyperlinkButton.Url });
        }

        private void GetStartedButton_OnClick(object? sender, RoutedEventArgs e)
        {
            if (DataContext is HomeScreenViewModel viewModel)
            {
                viewModel.NavigateCommand.Execute(String.Empty);
            }
        }

        private void HelpButton_OnClick(object? sender, RoutedEventArgs e)
        {
            if (sender is not ObvotoHyperlinkButton) return;

            // Any platform that is not Windows gets the Mac help page.
            Process.Start(new ProcessStartInfo { UseShellExecute = true, FileName = Constants.IsWindows ? UrlHelpWin : UrlHelpMac });
        }

        private void PART_Panel_OnPointerEntered(object? sender, Avalonia.Input.PointerEventArgs e)
        {
            // Stopping here cancels a pending hide, so re-entering within 400 ms keeps the tooltip
            // shown.
            _resetStatusTimer.Stop();
            PART_ObvotoToolTip.IsVisible = true;
        }

        private void PART_Panel_OnPointerExited(object? sender, Avalonia.Input.PointerEventArgs e)
        {
            _resetStatusTimer.Stop();
            // Stop then Start restarts the countdown from the full interval.
            _resetStatusTimer.Start();
        }

        #region Timer Handlers

        private void ResetStatusTimerOnElapsed(object? source, System.Timers.ElapsedEventArgs e)
        {
            // The timer auto-resets by default, so it is stopped to fire only once per exit.
            _resetStatusTimer.Stop();
            // Elapsed runs on a thread-pool thread, so the control change is marshalled to the UI
            // thread.
            Dispatcher.UIThread.Invoke(() =>
            {
                PART_ObvotoToolTip.IsVisible = false;
            });
        }

        #endregion
    }
}
