namespace MiraDex.UI.Controls.Chips;

/// <summary>
/// Checkbox is first, so an unset ObvotoChipPopover.Type means Checkbox.
/// </summary>
public enum ObvotoChipPopoverTypeEnum { Checkbox, Radio, Slider }
public enum ObvotoChipsPrefixEnum { None }
public enum ObvotoChipsSizeEnum { M }
public enum ObvotoChipsTypeEnum { Default, Form }
