/*
 * Runs a three-stage upload screen (preparing, sending, analyzing) in order from the
 * template-applied hook, awaiting each stage's view-model command and then reading that model's
 * flags. A background log save starts first. After each stage, a cancel flag sends the user to the
 * summary screen. A failure flag ends the sequence: progress and cancel are hidden, the summary
 * button is shown, the stage label turns negative and a localized error text fills the subtitle.
 * Only when all three stages succeed does it stop the timer and move to the analysis result
 * screen.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Media;
using MiraDex.UI.Controls.TextBlock;
using MiraDex.UI.Utils;
using MiraDex.UI.ViewModels;

using MiraDex.UI.Common;
namespace MiraDex.UI.Views
{
    public partial class UploadAndWaitView : UserControl
    {
        /// <summary>
        /// Taken from DataContext when the template is applied. If it is null, the DataContext was
        /// not set or is a different type, and no stage runs.
        /// </summary>
        private UploadAndWaitViewModel? _viewModel;

        public UploadAndWaitView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sequence starts here so that the named PART_ controls already exist. Control returns
        /// to the caller at the first await.
        /// </summary>
        protected override async void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            _viewModel = this.DataContext as UploadAndWaitViewModel;
            if (_viewModel == null)
                return;

            // This log save is not awaited. It runs on the thread pool alongside the stages below,
            // and its result is never checked.
            Task.Run(async () => { await _viewModel.SaveCollectedFolderStructureLogCommand.ExecuteAsync(null); });

            _viewModel.MainTitle = LanguageUtils.GetLanguageResource("UploadAndWaitPreparingMainTitleText");
            _viewModel.SubTitle = LanguageUtils.GetLanguageResource("UploadAndWaitPreparingSubTitleText");
            // Preparing reports no measurable progress, so the bar animates without a value.
            PART_ProgressBar.IsIndeterminate = true;
            PART_PreparingText.Color = ObvotoTextBlockColorEnum.Secondary;

            await _viewModel.PreparingCommand.ExecuteAsync(null);

            // Cancellation is checked before success, so a cancelled stage goes to summary
            // whatever its success flags say.
            if (_viewModel.IsCancelled)
            {
                _viewModel.NavigateCommand.Execute(ScreenCode.SummaryScreen);
                return;
            }

            // A missing upload URL response counts as failure even when the success flag is set.
            if (_viewModel.IsPreparingSuccess == false || _viewModel.GetUploadUrlResponse == null)
            {
                PART_ProgressBar.IsVisible = false;
                PART_CancelButton.IsVisible = false;
                PART_GoToSummaryButton.IsVisible = true;
                PART_ContinueButton.IsVisible = false;
                PART_PreparingText.Color = ObvotoTextBlockColorEnum.Negative;
                _viewModel.MainTitle = LanguageUtils.GetLanguageResource("UploadAndWaitPreparingMainTitleErrorText");
                _viewModel.SubTitle = ExceptionCodeUtil.ToErrorText(_viewModel.PreparingErrorCode);
                return;
            }

            _viewModel.MainTitle = LanguageUtils.GetLanguageResource("UploadAndWaitSendingMainTitleText");
            _viewModel.SubTitle = string.Empty;
            // The bar leaves indeterminate mode for the sending and analyzing stages.
            PART_ProgressBar.IsIndeterminate = false;
            PART_SendingText.Color = ObvotoTextBlockColorEnum.Secondary;
            PART_SendingSeparator.Background = Brushes.White;
            await _viewModel.UploadFilesToAnalyzerCommand.ExecuteAsync(null);

            if (_viewModel.IsCancelled)
            {
                _viewModel.NavigateCommand.Execute(ScreenCode.SummaryScreen);
                return;
            }

            // Unlike the other two failure branches, this one leaves the Continue button's
            // visibility unchanged.
            if (_viewModel.IsSendingSuccess == false)
            {
                PART_ProgressBar.IsVisible = false;
                PART_CancelButton.IsVisible = false;
                PART_GoToSummaryButton.IsVisible = true;
                PART_SendingText.Color = ObvotoTextBlockColorEnum.Negative;
                _viewModel.MainTitle = LanguageUtils.GetLanguageResource("UploadAndWaitSendingMainTitleErrorText");
                _viewModel.SubTitle = ExceptionCodeUtil.ToErrorText(_viewModel.UploadFilesToAnalyzerErrorCode);
                return;
            }

            _viewModel.MainTitle = LanguageUtils.GetLanguageResource("UploadAndWaitAnalyzingMainTitleText");
            _viewModel.SubTitle = LanguageUtils.GetLanguageResource("UploadAndWaitAnalyzingSubTitleText");
            PART_ProgressBar.IsIndeterminate = false;
            // The timer runs only during analysis. It is stopped on analysis failure and on
            // success, but not on cancel.
            _viewModel.StartTimerCommand.Execute(null);
            PART_AnalyzingText.Color = ObvotoTextBlockColorEnum.Secondary;
            PART_AnalyzingSeparator.Background = Brushes.White;
            await _viewModel.GetAnalysisSuggestionCommand.ExecuteAsync(null);

            if (_viewModel.IsCancelled)
            {
                _viewModel.NavigateCommand.Execute(ScreenCode.SummaryScreen);
                return;
            }

            if (_viewModel.IsAnalyzingSuccess == false)
            {
                PART_ProgressBar.IsVisible = false;
                PART_CancelButton.IsVisible = false;
                PART_GoToSummaryButton.IsVisible = true;
                // Only an analysis failure offers Continue next to the summary button.
                PART_ContinueButton.IsVisible = true;
                PART_AnalyzingText.Color = ObvotoTextBlockColorEnum.Negative;
                _viewModel.MainTitle = LanguageUtils.GetLanguageResource("UploadAndWaitAnalyzingMainTitleErrorText");
                _viewModel.SubTitle = ExceptionCodeUtil.ToErrorText(_viewModel.GetAnalysisSuggestionErrorCode);
                _viewModel.StopTimerCommand.Execute(null);
                return;
            }

            _viewModel.StopTimerCommand.Execute(null);
            // Reached only when no stage was cancelled or failed.
            _viewModel.NavigateCommand.Execute(ScreenCode.AnalysisResultScreen);
        }
    }
}
