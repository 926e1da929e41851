namespace MiraDex.UI.Controls.RadioButton;

/// <summary>
/// Standard is the only member, and so also the default variant.
/// </summary>
public enum ObvotoRadioButtonVariantEnum { Standard }
