/*
 * Runs the file-collection screen. When its template is applied it fills the title and note on the
 * view model, runs the collect command, and routes on the result: home on cancel, case selection
 * on success, or an error layout with a try-again button on failure. The view model is taken from
 * DataContext in OnInitialized, and every other method returns early when it is null. Try again
 * restores the collecting layout and reruns collection.
 */
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using MiraDex.Core;
using MiraDex.UI.ViewModels;
using MiraDex.UI.Controls.Button;
using MiraDex.UI.Controls.Progress;
using MiraDex.UI.Controls.TextBlock;
using MiraDex.UI.Utils;
using CommunityToolkit.Mvvm.Input;
using MiraDex.UI.Controls.Icons;

namespace MiraDex.UI.Views
{
    public partial class CollectingFilesView : UserControl
    {
        private CollectingFilesViewModel? _viewModel;

        public CollectingFilesView()
        {
            InitializeComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            
            // DataContext must already hold a CollectingFilesViewModel at initialization;
            // otherwise _viewModel stays null and the screen never fills in its title or note or
            // starts collecting.
            _viewModel = DataContext as CollectingFilesViewModel;
            if (_viewModel != null)
            {
                // Progress updates raised by the view model go straight to the progress control's
                // handler.
                _viewModel.UpdateProgressEvent += PART_Progress.UpdateProgressHandler;
            }
        }
        
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            
            GenerateTitle();
            GenerateNote();
            // Title and note are set before collection starts, so they show while it runs.
            CollectingFiles();
        }

        private void GenerateTitle()
        {
            if (_viewModel is null)
            {
                return;
            }
            
            _viewModel.Title = LanguageUtils.GetLanguageResource("CollectingFilesMainTitleText");
            _viewModel.SubTitle = LanguageUtils.GetLanguageResource("CollectingFilesSubTitleText");
        }

        private void GenerateNote()
        {
            if (_viewModel is null)
            {
                return;
            }
            
            // Only Window Crash Dump check and BSOD check have Note
            if (!Constants.IsWindows || (!_viewModel.IsCrashDumpsChecked && !_viewModel.IsBsodDumpsChecked))
            {
                _viewModel.Note = string.Empty;
                PART_NoteBorder.IsVisible = false;
                
                return;
            }

            // On Windows, both boxes checked gives the combined crash and BSOD note, only crash
            // dumps gives the crash note, and only BSOD gives the BSOD note.
            PART_NoteBorder.IsVisible = true;
            if (_viewModel.IsCrashDumpsChecked)
            {
                if (_viewModel.IsBsodDumpsChecked)
                {
                    _viewModel.Note = LanguageUtils.GetLanguageResource("CollectingFilesIncludedCrashDumpsAndBsodDumpsText");
                }
                else if (!_viewModel.IsBsodDumpsChecked)
                {
                    _viewModel.Note = LanguageUtils.GetLanguageResource("CollectingFilesIncludedCrashDumpsText");
                }
            }
            else if (_viewModel.IsBsodDumpsChecked)
            {
                _viewModel.Note = LanguageUtils.GetLanguageResource("CollectingFilesIncludedBsodDumpsText");
            }
        }

        /// <summary>
        /// Being async void, this returns to OnApplyTemplate at its first await and resumes after
        /// the collect command finishes; cancellation is checked before success.
        /// </summary>
        private async void CollectingFiles()
        {
            if (_viewModel is null)
            {
                return;
            }
            
            await _viewModel.CollectFilesCommand.ExecuteAsync(null);
            if (_viewModel.IsCancelled)
            {
                _viewModel.NavigateCommand.Execute(Common.ScreenCode.HomeScreen);
                return;
            }
            else if (_viewModel.IsCollectFileSuccess)
            {
                // The log save is started but not awaited, so navigation to case selection does
                // not wait for it.
                Task.Run(async () => { await _viewModel.SaveCollectedFolderStructureLogCommand.ExecuteAsync(null); });
                _viewModel.NavigateCommand.Execute(Common.ScreenCode.CaseSelectionScreen);
            }
            else
            {
                PART_CancelButton.IsVisible = false;
                PART_TryAgainButton.IsVisible = true;
                PART_Progress.IsVisible = false;
                PART_NoteBorder.IsVisible = false;
                _viewModel.Title = LanguageUtils.GetLanguageResource("CollectingFilesErrorTitleText");
                // The view model's error code is turned into the error text shown as the subtitle.
                _viewModel.SubTitle = ExceptionCodeUtil.ToErrorText(_viewModel.ErrorCode);
            }
        }

        private void PART_TryAgainButton_OnClick(object? sender, RoutedEventArgs e)
        {
            if (_viewModel is null)
            {
                return;
            }
            
            // Failure replaced the title and hid the note border, so both are rebuilt before
            // retrying.
            GenerateTitle();
            GenerateNote();
            PART_CancelButton.IsVisible = true;
            PART_TryAgainButton.IsVisible = false;
            PART_Progress.IsVisible = true;
            CollectingFiles();
        }
    }
}
