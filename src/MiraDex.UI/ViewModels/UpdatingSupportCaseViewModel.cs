/*
 * Holds the state of a support-case update screen as observable properties, persists it through a
 * state tracker, and exposes two commands. The constructor registers seven properties with the
 * tracker and then loads saved values. After that, every property change is saved before listeners
 * are notified. One command asks the platform's hub server to delete the temp directory and logs
 * the result. The other shows a modal toast near the bottom centre of the main window.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.Plugins.Logger;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Utils;
using MiraDex.UI.Windows;

namespace MiraDex.UI.ViewModels
{
	public partial class UpdatingSupportCaseViewModel : ViewModelBase
	{
		private const int MarginBottomOfMainWindow = 50;
		private const int WidthOfToast = 380;

		private readonly ILogger<UpdatingSupportCaseViewModel> _logger;
		private readonly IReporterMessageClient _reporterMessageClient;

		[ObservableProperty]
		private bool _isFinishWithEscalateAndSuggestion;

		[ObservableProperty]
		private bool _isFinishWithoutEscalateAndSuggestion;

		[ObservableProperty]
		private bool _isFinishWithNoSuggestion;

		[ObservableProperty]
		private string _mainTitle = string.Empty;

		[ObservableProperty]
		private string _subTitle = string.Empty;

		[ObservableProperty]
		private string _finishButtonText = string.Empty;

		[ObservableProperty]
		private string _newZendeskTicketNumber = string.Empty;

		[ObservableProperty]
		private string _newZendeskTicketDisplay = string.Empty;

		public UpdatingSupportCaseViewModel(ILogger<UpdatingSupportCaseViewModel> logger, IReporterMessageClient reporterMessageClient)
		{
			_logger = logger;
			_reporterMessageClient = reporterMessageClient;

			// Configured before Load so the tracker knows which properties to restore. The display
			// property is not listed here.
			AppStateUtil.Tracker.Configure<UpdatingSupportCaseViewModel>()
				.Property(x => x.IsFinishWithEscalateAndSuggestion)
				.Property(x => x.IsFinishWithoutEscalateAndSuggestion)
				.Property(x => x.IsFinishWithNoSuggestion)
				.Property(x => x.MainTitle)
				.Property(x => x.SubTitle)
				.Property(x => x.FinishButtonText)
				.Property(x => x.NewZendeskTicketNumber);

			AppStateUtil.Load(this);
		}

		public void RaisePropertyChanged()
		{
			// Raises a notification under this method's own name, which also triggers the save in
			// the override below.
			OnPropertyChanged(nameof(RaisePropertyChanged));
		}

		protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The save runs before the base notifies subscribers, so handlers run after the state
			// is persisted.
			AppStateUtil.Save(this);

			base.OnPropertyChanged(e);
		}

		[RelayCommand]
		private async Task CleanTempDirectory()
		{
			// Skipped in the designer, where the design subclass passes null for the logger and
			// client.
			if (Design.IsDesignMode)
				return;

			_logger.LogDebug("Cleaning temp directory");

			string baseTempDirectory = Constants.IsWindows ? Constants.WindowsTempDirectory : Constants.MacTempDirectory;

			_logger.LogDebug("Deleting temp directory: {BaseTempDirectory}", baseTempDirectory);

			bool isTempDirectoryDeleted;

			// Any non-Windows platform goes through the Mac hub server.
			if (Constants.IsWindows)
				isTempDirectoryDeleted = await _reporterMessageClient.HubServerWindows.DeleteDirectory(baseTempDirectory);
			else
				isTempDirectoryDeleted = await _reporterMessageClient.HubServerMac.DeleteDirectory(baseTempDirectory);

			_logger.LogDebug("Is temp directory deleted: {Response}", isTempDirectoryDeleted);
		}

		[RelayCommand]
		private async Task DisplayMessageBox(string? content)
		{
			IClassicDesktopStyleApplicationLifetime? desktop = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
			if (desktop is null)
				return;

			// Only a window whose Name is exactly "Main" anchors the toast; without it, nothing is
			// shown.
			Window? mainWindow = desktop.Windows.FirstOrDefault(x => x.Name is not null && x.Name.Equals("Main"));

			if (mainWindow is null)
				return;

			ToastViewModel toastViewModel = Ioc.Default.GetRequiredService<ToastViewModel>();
			toastViewModel.Label = content;

			ToastWindow toastWindow = new ToastWindow
			{
				DataContext = toastViewModel
			};

			PixelPoint mainWindowPosition = mainWindow.Position;
			// Centres a 380-pixel toast horizontally and puts its top 50 pixels above the main
			// window's bottom. For example, with the main window at (100,200) and size 800x600: X
			// = 100 + (400 - 190) = 310, and Y = 200 + (600 - 50) = 750.
			toastWindow.Position = new PixelPoint(mainWindowPosition.X + (int)(mainWindow.Width / 2 - WidthOfToast / 2), mainWindowPosition.Y + (int)(mainWindow.Height - MarginBottomOfMainWindow));
			// Modal over the main window, so the command's task completes only when the toast
			// closes.
			await toastWindow.ShowDialog(mainWindow);
		}
	}
}
