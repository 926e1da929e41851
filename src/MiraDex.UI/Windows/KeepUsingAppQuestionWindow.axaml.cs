/*
 * Dims the main window while this dialog is shown: the main view model's IsOverlay is set to true
 * on open and false on close, and the No button runs the dialog view model's clear-cache command
 * before closing.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using MiraDex.UI.ViewModels;

namespace MiraDex.UI.Windows
{
	public partial class KeepUsingAppQuestionWindow : Window
	{
		public KeepUsingAppQuestionWindow()
		{
			this.InitializeComponent();
			// Hooked once in the constructor, so the overlay follows every opening and closing.
			this.Opened += this.KeepUsingAppQuestionWindow_Opened;
			this.Closed += this.KeepUsingAppQuestionWindow_Closed;
		}

		protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
		{
			base.OnApplyTemplate(e);
		}

		private void KeepUsingAppQuestionWindow_Closed(object? sender, EventArgs e)
		{
			// toggle overlay
			var window = Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
				? desktop.MainWindow
				: null;
			// Does nothing without a classic desktop lifetime or a MainViewModel on the main
			// window.
			if (window?.DataContext is MainViewModel mainVm)
			{
				mainVm.IsOverlay = false;
			}
		}

		private void KeepUsingAppQuestionWindow_Opened(object? sender, EventArgs e)
		{
			// toggle overlay
			var window = Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
				? desktop.MainWindow
				: null;
			if (window?.DataContext is MainViewModel mainVm)
			{
				mainVm.IsOverlay = true;
			}
		}

		private void PART_YesButton_OnClick(object? sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void PART_NoButton_OnClick(object? sender, RoutedEventArgs e)
		{
			// Without this view model, the cache stays as it is, but the window still closes.
			if (this.DataContext is KeepUsingAppQuestionViewModel vm)
			{
				vm.ClearCacheCommand.Execute(null);
			}

			this.Close();
		}

		private void PART_CloseButton_OnClick(object? sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
