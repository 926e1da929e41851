/*
 * Implements a templated chips control whose template must supply a popup, a popover of checkable
 * items and a text block. The popover owns the selection. This control listens to the popover's
 * item-change and close requests, mirrors the selection count into the :empty and :singleitem
 * pseudo-classes and the shown text, and re-raises each change as its own ItemValueChanged event.
 * Pointer and key handling apply only when Type is Form. All of it depends on OnApplyTemplate
 * having filled the part fields, which stay null until then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using MiraDex.UI.Controls.TextBlock;
using MiraDex.UI.Utils;

namespace MiraDex.UI.Controls.Chips;
[PseudoClasses(PressedPseudoClass,
    EmptyPseudoClass,
    SingleItemPseudoClass)]
public class ObvotoChips : TemplatedControl
{
    #region Properties

    /// <summary>
    /// The default collection is created once at registration; each chip replaces it with its own
    /// instance in the constructor.
    /// </summary>
    public static readonly StyledProperty<ObservableCollection<ObvotoChipPopoverItemModel>> ItemsProperty =
                AvaloniaProperty.Register<ObvotoChips, ObservableCollection<ObvotoChipPopoverItemModel>>(nameof(Items), new ObservableCollection<ObvotoChipPopoverItemModel>());

    /// <summary>
    /// Reads through to the popover's list. Before the template is applied it returns a new empty
    /// list on each call, so callers never get null.
    /// </summary>
    public List<ObvotoChipPopoverItemModel> SelectedItems => _chipPopover?.SelectedItems ?? [];

    /// <summary>
    /// Direct routing means the event is raised only on this control and does not bubble to its
    /// ancestors.
    /// </summary>
    public static readonly RoutedEvent<RoutedEventArgs> ItemValueChangedEvent =
        RoutedEvent.Register<ObvotoChips, RoutedEventArgs>(nameof(ItemValueChanged), RoutingStrategies.Direct);

    public static readonly StyledProperty<ObvotoChipsPrefixEnum> PrefixProperty =
        AvaloniaProperty.Register<ObvotoChips, ObvotoChipsPrefixEnum>(nameof(Prefix), ObvotoChipsPrefixEnum.None);

    public static readonly StyledProperty<string?> PrefixIconProperty =
        AvaloniaProperty.Register<ObvotoChips, string?>(nameof(PrefixIcon));

    public static readonly StyledProperty<IImage?> PrefixImageSourceProperty =
        AvaloniaProperty.Register<ObvotoChips, IImage?>(nameof(PrefixImageSource));

    public static readonly StyledProperty<ObvotoChipsSizeEnum> SizeProperty =
        AvaloniaProperty.Register<ObvotoChips, ObvotoChipsSizeEnum>(nameof(Size), ObvotoChipsSizeEnum.M);

    public static readonly StyledProperty<ObvotoChipsTypeEnum> TypeProperty =
        AvaloniaProperty.Register<ObvotoChips, ObvotoChipsTypeEnum>(nameof(Type), ObvotoChipsTypeEnum.Default);

    public static readonly StyledProperty<ObvotoChipPopoverTypeEnum>
        PopoverTypeProperty =
            AvaloniaProperty.Register<ObvotoChips, ObvotoChipPopoverTypeEnum>(nameof(PopoverType), ObvotoChipPopoverTypeEnum.Checkbox);

    public static readonly StyledProperty<string?> TextProperty =
        AvaloniaProperty.Register<ObvotoChips, string?>(nameof(Text));

    public ObservableCollection<ObvotoChipPopoverItemModel> Items
    {
        get => GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public event EventHandler<RoutedEventArgs> ItemValueChanged
    {
        add => AddHandler(ItemValueChangedEvent, value);
        remove => RemoveHandler(ItemValueChangedEvent, value);
    }

    public ObvotoChipsPrefixEnum Prefix
    {
        get => GetValue(PrefixProperty);
        set => SetValue(PrefixProperty, value);
    }

    public string? PrefixIcon
    {
        get => GetValue(PrefixIconProperty);
        set => SetValue(PrefixIconProperty, value);
    }

    public IImage? PrefixImageSource
    {
        get => GetValue(PrefixImageSourceProperty);
        set => SetValue(PrefixImageSourceProperty, value);
    }

    public ObvotoChipsSizeEnum Size
    {
        get => GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    public ObvotoChipsTypeEnum Type
    {
        get => GetValue(TypeProperty);
        set => SetValue(TypeProperty, value);
    }


    public ObvotoChipPopoverTypeEnum PopoverType
    {
        get => GetValue(PopoverTypeProperty);
        set => SetValue(PopoverTypeProperty, value);
    }

    public string? Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    #endregion Properties

    #region Methods
    /// <summary>
    /// Acts only on Form chips with an applied template. Presses that land over the popup are left
    /// to it, so picking an item does not also toggle or close the popup.
    /// </summary>
    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);

        if (_popup is null || Type != ObvotoChipsTypeEnum.Form)
        {
            return;
        }

        if (_popup.IsPointerOverPopup)
        {
            return;
        }

        PseudoClasses.Set(PressedPseudoClass, true);

        // With nothing selected, a press toggles the popup. With a selection, it closes the popup,
        // and the matching release then calls ClearCommand.
        if (PseudoClasses.Contains(EmptyPseudoClass))
        {
            _popup.IsOpen = !_popup.IsOpen;
        }
        else
        {
            _popup.IsOpen = false;
        }
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);

        if (Type != ObvotoChipsTypeEnum.Form)
        {
            return;
        }

        // Cleared on every Form release, even over the popup or with nothing selected, so the
        // pseudo-class set on press never stays on.
        PseudoClasses.Set(PressedPseudoClass, false);

        // Only a release outside the popup on a chip that has a selection goes on to ClearCommand.
        if (_popup?.IsPointerOverPopup == true || PseudoClasses.Contains(EmptyPseudoClass))
        {
            return;
        }

        _chipPopover?.ClearCommand();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        if (_popup is null || Type != ObvotoChipsTypeEnum.Form)
        {
            return;
        }

        // Space and Escape are checked separately, and any other key changes nothing.
        if (e.Key == Key.Space)
        {
            _popup.IsOpen = !_popup.IsOpen;
        }

        if (e.Key == Key.Escape)
        {
            _popup.IsOpen = false;
        }
    }

    #endregion Methods

    #region Lifecycle
    public ObvotoChips()
    {
        // SetCurrentValue sets the instance value without taking a local-value priority, so a
        // binding on Items can still replace it.
        SetCurrentValue(ItemsProperty, new ObservableCollection<ObvotoChipPopoverItemModel>());
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Runs before the new parts are fetched, so on the first application it sees an empty list
        // and marks the chip :empty. The call at the end corrects this.
        PseudoClasses.Set(EmptyPseudoClass, SelectedItems.Count == 0);

        // Detaching from the previous popover keeps a re-applied template from leaving the old
        // part still driving this control.
        if (_chipPopover != null)
        {
            _chipPopover.ClosePopupPressed -= ChipPopoverOnClosePopupPressed;
            _chipPopover.ItemValueChanged -= ChipPopoverOnItemValueChanged;
        }

        // NameScope.Get requires each named part to exist in the template.
        _popup = e.NameScope.Get<Popup>("PART_Popup");
        _chipPopover = e.NameScope.Get<ObvotoChipPopover>("PART_PopoverContent");
        _chipPopover.ClosePopupPressed += ChipPopoverOnClosePopupPressed;
        _chipPopover.ItemValueChanged += ChipPopoverOnItemValueChanged;

        _textBlock = e.NameScope.Get<ObvotoTextBlock?>("PART_TextPresenter");

        // Opening then closing leaves the popup closed after template application, with its
        // content shown once.
        _popup.IsOpen = true;
        _popup.IsOpen = false;

        // Syncs pseudo-classes and text with the popover's current selection and raises
        // ItemValueChanged once, even though no item changed.
        ChipPopoverOnItemValueChanged(null, new RoutedEventArgs());
    }

    #endregion Lifecycle

    #region Utils
    private void ChipPopoverOnClosePopupPressed(object? sender, RoutedEventArgs e)
    {
        if (_popup is null)
        {
            return;
        }

        _popup.IsOpen = false;
    }

    /// <summary>
    /// Runs on popover changes and once from OnApplyTemplate. It ignores the incoming args and
    /// raises a fresh ItemValueChanged after updating text and pseudo-classes. If either part is
    /// missing, nothing happens.
    /// </summary>
    private void ChipPopoverOnItemValueChanged(object? sender, RoutedEventArgs e)
    {
        if (_chipPopover is null || _textBlock is null)
        {
            return;
        }

        // For example, three selected items clear both :empty and :singleitem and show the first
        // item's language resource. Zero items show the ChipsTitleText resource, and one item sets
        // :singleitem.
        switch (_chipPopover.SelectedItems.Count)
        {
            case 0:
                PseudoClasses.Set(EmptyPseudoClass, true);
                PseudoClasses.Set(SingleItemPseudoClass, false);

                _textBlock.Text = LanguageUtils.GetLanguageResource("ChipsTitleText");
                break;
            case 1:
                PseudoClasses.Set(EmptyPseudoClass, false);
                PseudoClasses.Set(SingleItemPseudoClass, true);

                _textBlock.Text = LanguageUtils.GetLanguageResource(_chipPopover.SelectedItems.FirstOrDefault()?.LanguageKey);
                break;
            default:
                PseudoClasses.Set(EmptyPseudoClass, false);
                PseudoClasses.Set(SingleItemPseudoClass, false);
                _textBlock.Text = LanguageUtils.GetLanguageResource(_chipPopover.SelectedItems.FirstOrDefault()?.LanguageKey);
                break;
        }

        var eventArgs = new RoutedEventArgs(ItemValueChangedEvent);
        RaiseEvent(eventArgs);
    }

    #endregion Utils

    #region Fields

    /// <summary>
    /// Pseudo-class names that the template's styles select on. :pressed is only ever set for Form
    /// chips.
    /// </summary>
    private const string PressedPseudoClass = ":pressed";
    private const string EmptyPseudoClass = ":empty";
    private const string SingleItemPseudoClass = ":singleitem";

    private ObvotoChipPopover? _chipPopover;
    private Popup? _popup;
    private ObvotoTextBlock? _textBlock;

    #endregion Fields
}
