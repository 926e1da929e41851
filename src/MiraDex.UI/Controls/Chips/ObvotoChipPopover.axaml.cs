/*
 * Renders a chip's popover body as a column of checkboxes, a column of radio buttons or a single
 * slider, chosen by Type, and reports interaction through routed events. When the template is
 * applied, OnApplyTemplate finds the PART_Body panel and GeneratePartBody builds one control per
 * entry in Items, naming each control by the item's LanguageKey. SelectedItems later maps the
 * checked controls back to Items by that name, so the models' IsChecked values are only read at
 * build time and are never written back. Every value change in a generated control raises
 * ItemValueChanged, and ClosePopup raises ClosePopupPressed so the host can close the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using MiraDex.UI.Controls.CheckBox;
using MiraDex.UI.Controls.RadioButton;
using MiraDex.UI.Utils;

namespace MiraDex.UI.Controls.Chips;

public class ObvotoChipPopover : TemplatedControl
{
    #region Public Events

    /// <summary>
    /// Direct routing means only handlers attached to this control receive the event; it does not
    /// bubble to ancestors.
    /// </summary>
    public static readonly RoutedEvent<RoutedEventArgs> ClosePopupPressedEvent =
        RoutedEvent.Register<ObvotoChipPopover, RoutedEventArgs>(nameof(ClosePopupPressed), RoutingStrategies.Direct);
                                                                                                    
    public event EventHandler<RoutedEventArgs> ClosePopupPressed
    {
        add => AddHandler(ClosePopupPressedEvent, value);
        remove => RemoveHandler(ClosePopupPressedEvent, value);
    }
    
    #endregion

    #region Public Properties

    public static readonly StyledProperty<ObservableCollection<ObvotoChipPopoverItemModel>> ItemsProperty =
        AvaloniaProperty.Register<ObvotoChipPopover, ObservableCollection<ObvotoChipPopoverItemModel>>(nameof(Items),
     new ObservableCollection<ObvotoChipPopoverItemModel>());

    public ObservableCollection<ObvotoChipPopoverItemModel> Items
    {
        get => GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    /// <summary>
    /// The default registered on ItemsProperty is one collection instance shared by every control
    /// that keeps the default, so each popover gets its own empty collection here.
    /// </summary>
    public ObvotoChipPopover()
    {
        SetCurrentValue(ItemsProperty, new ObservableCollection<ObvotoChipPopoverItemModel>());
    }

    /// <summary>
    /// Computed from the generated controls on each read rather than stored. It returns an empty
    /// list before the template is applied, and always for Slider. Matching compares control Name
    /// with LanguageKey, so items that share a LanguageKey are returned together. Example: for
    /// Items with keys A, B and C where checkboxes A and C are checked, the result is [A, C] in
    /// Items order.
    /// </summary>
    public List<ObvotoChipPopoverItemModel> SelectedItems
    {
        get
        {
            if (_stackPanelBody == null)
                return new List<ObvotoChipPopoverItemModel>();

            switch (Type)
            {
                case ObvotoChipPopoverTypeEnum.Checkbox:
                    var selectedKeys = _stackPanelBody.Children.Where(x =>
                        x is ObvotoCheckBox item && item.IsChecked == true).Select(x => x.Name);
                    return Items.Where(x => selectedKeys.Contains(x.LanguageKey)).ToList();
                case ObvotoChipPopoverTypeEnum.Radio:
                    // Only the first checked radio button counts. With nothing checked the key is
                    // null, so only items whose LanguageKey is null would match.
                    var selectedKey = _stackPanelBody.Children.FirstOrDefault(x =>
                        x is ObvotoRadioButton item && item.IsChecked == true)?.Name;
                    return Items.Where(x => x.LanguageKey == selectedKey).ToList();
                case ObvotoChipPopoverTypeEnum.Slider:
                    return new List<ObvotoChipPopoverItemModel>();
                default:
                    // Reached only for a Type value outside the three enum members, such as a cast
                    // integer.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public static readonly StyledProperty<ObvotoChipPopoverTypeEnum> TypeProperty =
        AvaloniaProperty.Register<ObvotoChipPopover, ObvotoChipPopoverTypeEnum>(nameof(Type));

    public ObvotoChipPopoverTypeEnum Type
    {
        get => GetValue(TypeProperty);
        set => SetValue(TypeProperty, value);
    }

    public event EventHandler<RoutedEventArgs> ItemValueChanged
    {
        add => AddHandler(ItemValueChangedEvent, value);
        remove => RemoveHandler(ItemValueChangedEvent, value);
    }

    #endregion

    #region Private Properties

    public static readonly RoutedEvent<RoutedEventArgs> ItemValueChangedEvent =
        RoutedEvent.Register<ObvotoChipPopover, RoutedEventArgs>(nameof(ItemValueChanged), RoutingStrategies.Direct);

    /// <summary>
    /// Thickness.Parse reads this as left -10 and top, right and bottom 0, which shifts each
    /// generated control 10 units to the left.
    /// </summary>
    private const string DefaultMargin = "-10 0 0 0";
    /// <summary>
    /// Every radio button built here gets this same group name, so checking one unchecks the others
    /// in the group.
    /// </summary>
    private const string DefaultGroupName = "ChipFormRadioGroup";
    private const string BodyContainerName = "PART_Body";
    private const string StackPanelBodyContainerName = "PART_StackPanelBody";
    private const string SliderControlName = "PART_Slider";
    /// <summary>
    /// Created in GeneratePartBody. It stays null until the template is applied, and ClearCommand
    /// and SelectedItems then treat the body as empty.
    /// </summary>
    private StackPanel? _stackPanelBody;
    #endregion

    /// <summary>
    /// Resets every generated control to unchecked or to 0. A control whose value actually changes
    /// goes through the handler wired in GeneratePartBody, so ItemValueChanged can fire once for
    /// each control that is reset.
    /// </summary>
    public void ClearCommand()
    {
        if (_stackPanelBody?.Children == null)
            return;

        foreach (var item in _stackPanelBody.Children)
        {
            switch (item)
            {
                case ObvotoCheckBox checkBox:
                    checkBox.IsChecked = false;
                    break;
                case ObvotoRadioButton radioButton:
                    radioButton.IsChecked = false;
                    break;
                case Slider slider:
                    slider.Value = 0;
                    break;
            }
        }
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // The template must contain a Panel named PART_Body, because the result is passed on
        // without a null check.
        var body = e.NameScope.Find<Avalonia.Controls.Panel>(BodyContainerName);

        // Type and Items are read only at this point; changing either one later does not rebuild
        // the generated controls.
        GeneratePartBody(body!);
    }

    public void ClosePopup()
    {
        var routedEventArgs = new RoutedEventArgs(ClosePopupPressedEvent);
        RaiseEvent(routedEventArgs);
    }

    #region Private Methods

    /// <summary>
    /// Builds the body container, fills it according to Type and attaches it to body. Items is not
    /// used for Slider, which always gets exactly one slider.
    /// </summary>
    private void GeneratePartBody(Avalonia.Controls.Panel body)
    {
        _stackPanelBody = new StackPanel
        {
            Name = StackPanelBodyContainerName
        };

        switch (Type)
        {
            case ObvotoChipPopoverTypeEnum.Checkbox:
            {
                foreach (var item in Items)
                {
                    // Name carries the LanguageKey so that SelectedItems can match the control
                    // back to its item; Content is the localized text for the same key.
                    var checkBox = new ObvotoCheckBox
                    {
                        Name = item.LanguageKey,
                        Margin = Thickness.Parse(DefaultMargin),
                        Variant = ObvotoCheckBoxVariantEnum.Accent,
                        Content = LanguageUtils.GetLanguageResource(item.LanguageKey),
                        IsChecked = item.IsChecked
                    };
                    checkBox.IsCheckedChanged += Item_ValueChanged;

                    _stackPanelBody.Children.Add(checkBox);
                }

                body.Children.Add(_stackPanelBody);
                break;
            }
            case ObvotoChipPopoverTypeEnum.Radio:
            {
                foreach (var item in Items)
                {
                    var radioButton = new ObvotoRadioButton
                    {
                        GroupName = DefaultGroupName,
                        Name = item.LanguageKey,
                        Margin = Thickness.Parse(DefaultMargin),
                        Variant = ObvotoRadioButtonVariantEnum.Standard,
                        Content = LanguageUtils.GetLanguageResource(item.LanguageKey),
                        IsChecked = item.IsChecked
                    };
                    radioButton.IsCheckedChanged += Item_ValueChanged;

                    _stackPanelBody.Children.Add(radioButton);
                }

                body.Children.Add(_stackPanelBody);
                break;
            }
            case ObvotoChipPopoverTypeEnum.Slider:
                var sliderItem = new Slider
                {
                    Name = SliderControlName
                };
                // Moving the slider raises ItemValueChanged in the same way as checkbox and radio
                // changes, but its value is not exposed through SelectedItems.
                sliderItem.ValueChanged += Item_ValueChanged;

                _stackPanelBody.Children.Add(sliderItem);

                body.Children.Add(_stackPanelBody);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// One handler serves all generated controls and ignores the sender. Listeners learn that
    /// something changed but not which control, so they must read SelectedItems to find the state.
    /// </summary>
    private void Item_ValueChanged(object? sender, RoutedEventArgs e)
    {
        var routedEventArgs = new RoutedEventArgs(ItemValueChangedEvent);
        RaiseEvent(routedEventArgs);
    }

    #endregion
}
