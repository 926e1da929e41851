/*
 * Code-behind for a read-only summary screen: when the template is applied it caches the data
 * context as the view model, fills the text blocks from the ticket description, sets the
 * attachments flag and starts a file-size refresh. Button handlers pass work to view model
 * commands for going back, managing files and confirming a file removal. Scroll events toggle a
 * gradient border, and a button jumps to the end of the content.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using MiraDex.UI.Controls.Button;
using MiraDex.UI.Controls.DropZone;
using MiraDex.UI.Controls.ScrollViewer;
using MiraDex.UI.ViewModels;

using MiraDex.UI.Common;
namespace MiraDex.UI.Views
{
    public partial class SummaryView : UserControl
    {
        /// <summary>
        /// Vertical offset threshold for the gradient border: an offset of 99 keeps it visible and
        /// 100 hides it.
        /// </summary>
        private const int HeightDisplayScrollToBottomButton = 100;
        
        private SummaryViewModel _viewModel;
        
        public SummaryView()
        {
            this.InitializeComponent();
        }
        
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            
            // Cached once here, so a DataContext assigned after the template is applied is not
            // seen by the handlers that read this field; the back button reads DataContext
            // directly instead.
            _viewModel = this.DataContext as SummaryViewModel;
            
            DisplayFormData();
            SetFlagDisplayFiles();
            UpdateSupportInfoFileSize();
        }
        
        private void DisplayFormData()
        {
            if (_viewModel?.TicketDescription == null)
            {
                return;
            }
            
            // Each field shows a dash when its value is null or empty, so a blank entry still
            // shows a placeholder.
            ZendeskTicketNumberTextBlock.Text = string.IsNullOrEmpty(_viewModel.TicketDescription.ZendeskTicketNumber) ? Punctuation.Dash : _viewModel.TicketDescription.ZendeskTicketNumber;
            EmailTextBlock.Text = string.IsNullOrEmpty(_viewModel.TicketDescription.Email) ? Punctuation.Dash : _viewModel.TicketDescription.Email;
            ProductTypeTextBlock.Text = string.IsNullOrEmpty(_viewModel.TicketDescription.ProductTypeLabel) ? Punctuation.Dash : _viewModel.TicketDescription.ProductTypeLabel;
            SubjectTextBlock.Text = string.IsNullOrEmpty(_viewModel.TicketDescription.Subject) ? Punctuation.Dash : _viewModel.TicketDescription.Subject;
            DescriptionTextBlock.Text = string.IsNullOrEmpty(_viewModel.TicketDescription.Description) ? Punctuation.Dash : _viewModel.TicketDescription.Description;
            ExpectTextBlock.Text = string.IsNullOrEmpty(_viewModel.TicketDescription.Expect) ? Punctuation.Dash : _viewModel.TicketDescription.Expect;
            StepsToReproduceTextBlock.Text = string.IsNullOrEmpty(_viewModel.TicketDescription.StepsToReproduce) ? Punctuation.Dash : _viewModel.TicketDescription.StepsToReproduce;
        }

        private void SetFlagDisplayFiles()
        {
            if (_viewModel == null)
            {
                return;
            }

            // True only when the attachment list exists and holds at least one item; a null
            // description or list yields false.
            _viewModel.IsHaveAttachments = _viewModel.TicketDescription?.Attachments != null && _viewModel?.TicketDescription?.Attachments?.Count > 0;
        }

        private void BackButton_OnClick(object? sender, RoutedEventArgs e)
        {
            if (this.DataContext is not SummaryViewModel viewModel)
            {
                return;
            }
            viewModel.NavigateCommand.Execute(ScreenCode.TicketDescriptionScreen);
        }

        private async void ManageButton_OnClick(object? sender, RoutedEventArgs e)
        {
            if (_viewModel?.OpenViewFilesDialogCommand == null)
            {
                return;
            }
            await _viewModel.OpenViewFilesDialogCommand.ExecuteAsync(null);
        }
        
        private void DeleteFileButton_OnClick(object? sender, RoutedEventArgs e)
        {
            // The clicked icon button's DataContext is the list item it belongs to; clicks from
            // any other sender or item type are ignored.
            if (_viewModel == null || sender is not ObvotoIconButton { DataContext: ObvotoDropZoneItemModel item })
            {
                return;
            }
            
            // The chosen item is stored on the view model before the confirm dialog command runs
            // with the remove-file key.
            _viewModel.CurrentSelectedFile = item;
            _viewModel.ShowConfirmDialogCommand.Execute(ConfirmKey.RemoveFileFolder);
        }
        
        private async void UpdateSupportInfoFileSize()
        {
            if (_viewModel == null)
            {
                return;
            }
            
            // OnApplyTemplate calls this without awaiting it, so the template setup returns before
            // the size refresh finishes.
            await _viewModel.UpdateSupportInfoFileSizeCommand.ExecuteAsync(null);
        }
        
        private void ScrollViewer_OnScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            if (sender is not ScrollViewer scrollViewer)
            {
                return;
            }

            PART_GradientBorder.IsVisible = scrollViewer.Offset.Y < HeightDisplayScrollToBottomButton;
        }

        private void ScrollToBottomButton_OnClick(object? sender, RoutedEventArgs e)
        {
            // Scrolling to the end raises a scroll change, and once the offset reaches the
            // threshold the gradient border is hidden.
            PART_ScrollViewer.ScrollToEnd();
        }
    }
}
