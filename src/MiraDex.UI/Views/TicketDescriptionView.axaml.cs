/*
 * Code-behind for a ticket description form. It takes its view model from DataContext when the
 * template is applied, and keeps the product-type combo box and a label string in step in both
 * directions. It copies drop-zone attachments into the view model and checks the email and
 * ticket-number fields when they lose focus. Key-up and lost-focus handlers finish by working out
 * again whether Continue is enabled and, for the email and ticket fields, how tall the
 * required-field row is. Until OnApplyTemplate runs, _viewModel is null and most handlers return
 * without doing anything.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using MiraDex.UI.Controls.DropZone;
using MiraDex.UI.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using MiraDex.UI.Controls.Textarea;
using MiraDex.UI.Controls.TextField;
using MiraDex.UI.Utils;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;

using MiraDex.UI.Common;
namespace MiraDex.UI.Views;

public partial class TicketDescriptionView : UserControl
{
    /// <summary>
    /// Heights of the required-field row: 104 leaves room for an error message under the field, 72
    /// is used when there is no error.
    /// </summary>
    private const int HeightInValidField = 104;
    private const int HeightValidField = 72;
    /// <summary>
    /// Vertical scroll offset, in pixels, below which the bottom gradient stays visible.
    /// </summary>
    private const int HeightDisplayScrollToBottomButton = 400;
    /// <summary>
    /// Email width when there is no ticket and email is a required field; 572.5 is used when it is
    /// optional.
    /// </summary>
    private const int WidthEmailFieldRequired = 1149;
    /// <summary>
    /// Exact digit count a ticket number needs to pass IsValidZendeskTicketNumber.
    /// </summary>
    private const int MaxLengthZendeskTicketNumber = 10;
    private const double WidthEmailField = 572.5;
    /// <summary>
    /// Set only in OnApplyTemplate; it stays null if DataContext is some other type.
    /// </summary>
    private TicketDescriptionViewModel? _viewModel;

    public TicketDescriptionView()
    {
        InitializeComponent();
        // Subscribed in the constructor, so drop-zone changes are handled no matter when the
        // template is applied.
        AttachmentDropZone.DropZoneItemChanged += OnAttachmentDropZoneOnDropZoneItemChanged;
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // A DataContext of any other type gives null here, and every handler that checks
        // _viewModel then does nothing.
        _viewModel = DataContext as TicketDescriptionViewModel;
        // Setting SelectedIndex can raise ProductTypeSelect_SelectionChanged, which maps the index
        // back to the same label; an unknown label maps to -1, and -1 maps back to an empty
        // string.
        SetSelectedItem();
        SetEnableContinueButton();
        SetWidthOfEmailField();
        SetHeightRequiredField();
        SetAttachments();
    }

    private void OnAttachmentDropZoneOnDropZoneItemChanged(
        object? o,
        RoutedEventArgs routedEventArgs)
    {
        // The attachments are rebuilt first, so the property-change notification below reports the
        // current list.
        GetAttachmentsOfFormData();
        PART_ScrollViewer.ScrollToEnd();
        _viewModel?.RaisePropertyChanged();
    }

    private void SetSelectedItem()
    {
        // This mapping must match the one in ProductTypeSelect_SelectionChanged and the item order
        // in the combo box; for example "Audio" gives 1.
        var index = _viewModel?.TicketDescription?.ProductTypeLabel switch
        {
            "Stream Deck" => 0,
            "Audio" => 1,
            "Capture" => 2,
            "Video" => 3,
            "Lighting" => 4,
            _ => -1
        };

        PART_ProductTypeSelect.SelectedIndex = index;
    }

    /// <summary>
    /// Continue is enabled only when a description is present, the ticket number is filled in (with
    /// a ticket) or email and subject are filled in (without one), and neither error flag is set.
    /// The checks run in that order and stop at the first failure.
    /// </summary>
    private void SetEnableContinueButton()
    {
        if (_viewModel is null)
        {
            return;
        }

        if (string.IsNullOrEmpty(_viewModel.TicketDescription.Description))
        {
            _viewModel.IsEnableContinueButton = false;
            return;
        }
        
        // Check required field have a Zendesk ticket number is product issue report
        if (_viewModel.IsHaveATicket && string.IsNullOrEmpty(_viewModel.TicketDescription.ZendeskTicketNumber))
        {
            _viewModel.IsEnableContinueButton = false;
            return;
        }

        // Check required field is Subject and Email is product have not a Zendesk ticket number
        if (!_viewModel.IsHaveATicket)
        {
            if (string.IsNullOrEmpty(_viewModel.TicketDescription.Email)
            || string.IsNullOrEmpty(_viewModel.TicketDescription.Subject))
            {
                _viewModel.IsEnableContinueButton = false;
                return;
            }
        }

        // Check validate field is Zendesk ticket number and Email
        if (_viewModel.IsErrorEmail
            || _viewModel.IsErrorZendeskTicketNumber)
        {
            _viewModel.IsEnableContinueButton = false;
            return;
        }

        _viewModel.IsEnableContinueButton = true;
    }

    private void SetWidthOfEmailField()
    {
        if (_viewModel is null)
        {
            return;
        }

        // With a ticket, email is optional and takes the narrower width; without one it takes the
        // full required width.
        EmailTextBox.Width = _viewModel.IsHaveATicket
            ? WidthEmailField
            : WidthEmailFieldRequired;
    }

    private void SetAttachments()
    {
        // The empty collection is a fallback so the drop zone never receives null.
        AttachmentDropZone.Items = _viewModel?.TicketDescription.Attachments
            ?? new ObservableCollection<ObvotoDropZoneItemModel>();
    }

    private void ContinueButton_OnClick(
        object? sender,
        RoutedEventArgs e)
    {
        _viewModel?.NavigateCommand.Execute(ScreenCode.SummaryScreen);
    }

    private void GetAttachmentsOfFormData()
    {
        if (_viewModel?.TicketDescription != null)
        {
            // A fresh collection is filled from the drop zone's current items, so removals there
            // also reach the view model.
            _viewModel.TicketDescription.Attachments = [];
        }
        
        foreach (var item in AttachmentDropZone.Items)
        {
            _viewModel?.TicketDescription?.Attachments?.Add(item);
        }
    }

    private void ZendeskTicketNumberTextBox_KeyUp(
        object? sender,
        KeyEventArgs e)
    {
        if (_viewModel is null)
        {
            return;
        }

        // Typing clears the error at once; the value is checked again only in TextBox_LostFocus.
        if (_viewModel.IsErrorZendeskTicketNumber)
        {
            _viewModel.IsErrorZendeskTicketNumber = false;
            _viewModel.MessageErrorZendeskTicketNumber = string.Empty;
        }
            
        SetEnableContinueButton();
        SetHeightRequiredField();
    }

    private void SetHeightRequiredField()
    {
        if (_viewModel is null)
        {
            return;
        }

        // The row grows for whichever required field is shown in error: the ticket number with a
        // ticket, email without one. For example, no ticket and a bad email gives 104.
        PART_RequiredField.Height =
            (_viewModel.IsHaveATicket && _viewModel.IsErrorZendeskTicketNumber) ||
            (!_viewModel.IsHaveATicket && _viewModel.IsErrorEmail)
                ? HeightInValidField
                : HeightValidField;
    }

    private void DescriptionTextBox_KeyUp(
        object? sender,
        KeyEventArgs e)
    {
        if (_viewModel is null)
        {
            return;
        }
        
        SetEnableContinueButton();
    }

    private void EmailTextBox_KeyUp(
        object? sender,
        KeyEventArgs e)
    {
        if (_viewModel is null)
        {
            return;
        }

        // Only the email flag is cleared; no message is reset here.
        if (_viewModel.IsErrorEmail)
        {
            _viewModel.IsErrorEmail = false;
        }
            
        SetEnableContinueButton();
        SetHeightRequiredField();
    }

    private void SubjectTextBox_KeyUp(
        object? sender,
        KeyEventArgs e)
    {
        if (_viewModel is null)
        {
            return;
        }

        SetEnableContinueButton();
    } 
    
    private void TextBox_LostFocus(object? sender, RoutedEventArgs e)
    {
        if (_viewModel is null || sender is not TextBox textBox)
        {
            return;
        }

        _viewModel.RaisePropertyChanged();
        // The trimmed text is written back to the box before the value is checked.
        textBox.Text = (textBox.Text ?? string.Empty).TrimAdvanced();

        // Only these three boxes go on; DescriptionTextBox has no case in the switch, so for it
        // only the Continue state and the row height are refreshed.
        if (string.IsNullOrEmpty(textBox.Name) || !new [] { nameof(ZendeskTicketNumberTextBox), nameof(EmailTextBox), nameof(DescriptionTextBox) }.Any(x => x.Equals(textBox.Name)))
        {
            return;
        }

        switch (textBox.Name)
        {
            case nameof(EmailTextBox):
                // IsValidEmail treats an empty email as valid; whether email is required is
                // decided in SetEnableContinueButton.
                _viewModel.IsErrorEmail = !IsValidEmail(textBox.Text);
                break;
            
            case nameof(ZendeskTicketNumberTextBox):
                // An empty value is not an error. "12345" is flagged with the short message; an
                // 11-digit value is flagged while GetMessageErrorZendeskTicketNumber returns an
                // empty message.
                _viewModel.IsErrorZendeskTicketNumber = !string.IsNullOrEmpty(textBox.Text) && !IsValidZendeskTicketNumber(textBox.Text);
                _viewModel.MessageErrorZendeskTicketNumber = string.IsNullOrEmpty(textBox.Text) ? string.Empty : GetMessageErrorZendeskTicketNumber(textBox.Text);
                break;
        }

        SetEnableContinueButton();
        SetHeightRequiredField();
    }

    private bool IsValidEmail(string emailAddress)
    {
        return string.IsNullOrEmpty(emailAddress) || Regex.IsMatch(emailAddress, @"^(?![.!#$%&'*+/=?^_`{|}~-])(?!.*[.!#$%&'*+/=?^_`{|}~-]{2})[A-Za-z0-9.!#$%&'*+/=?^_`{|}~-]+(?<![.!#$%&'*+/=?^_`{|}~-])@([A-Za-z0-9][-A-Za-z0-9]*\.)+[A-Za-z]{2,}$");
    }

    private bool IsValidZendeskTicketNumber(string zendeskTicketNumber)
    {
        // char.IsDigit accepts any Unicode decimal digit, not only 0–9; "0123456789" passes.
        return zendeskTicketNumber.All(char.IsDigit) 
               && zendeskTicketNumber.Length == MaxLengthZendeskTicketNumber;
    }
    
    private string GetMessageErrorZendeskTicketNumber(string zendeskTicketNumber)
    {
        // The non-digit case is checked first: "12a" gets the invalid text, "123" the short text,
        // and ten or more digits get an empty string.
        if (!zendeskTicketNumber.All(char.IsDigit))
        {
            return LanguageUtils.GetLanguageResource("TicketDescriptionZendeskTicketNumberInvalidErrorText");
        }
        
        if (zendeskTicketNumber.Length >= MaxLengthZendeskTicketNumber)
        {
            return string.Empty;
        }
        
        return LanguageUtils.GetLanguageResource(
            "TicketDescriptionZendeskTicketNumberShortErrorText");
    }

    private void ProductTypeSelect_SelectionChanged(
        object? sender,
        SelectionChangedEventArgs e)
    {
        if (_viewModel?.TicketDescription is null)
        {
            return;
        }

        if (sender is ComboBox comboBox)
        {
            // This is the inverse of the mapping in SetSelectedItem; any other index clears the
            // label.
            _viewModel.TicketDescription.ProductTypeLabel = comboBox.SelectedIndex switch
            {
                0 => "Stream Deck",
                1 => "Audio",
                2 => "Capture",
                3 => "Video",
                4 => "Lighting",
                _ => string.Empty
            };
            
            _viewModel.RaisePropertyChanged();
        }
    }

    private void ScrollViewer_OnScrollChanged(
        object? sender,
        ScrollChangedEventArgs e)
    {
        if (sender is not ScrollViewer scrollViewer)
        {
            return;
        }
        
        // The gradient shows while the offset is under 400 and hides once the view has scrolled
        // 400 or more.
        PART_GradientBorder.IsVisible = scrollViewer.Offset.Y < HeightDisplayScrollToBottomButton;
    }

    private void ScrollToBottomButton_OnClick(
        object? sender,
        RoutedEventArgs e)
    {
        PART_ScrollViewer.ScrollToEnd();
    }
}
