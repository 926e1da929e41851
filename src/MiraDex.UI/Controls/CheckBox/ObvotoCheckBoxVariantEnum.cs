namespace MiraDex.UI.Controls.CheckBox;

/// <summary>
/// Standard is first and therefore the default value; the chip popover sets Accent explicitly on
/// its checkboxes.
/// </summary>
public enum ObvotoCheckBoxVariantEnum { Standard, Accent }
