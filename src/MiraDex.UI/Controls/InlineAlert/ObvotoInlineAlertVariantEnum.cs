namespace MiraDex.UI.Controls.InlineAlert;

/// <summary>
/// Info is the only member, so it is also the default variant.
/// </summary>
public enum ObvotoInlineAlertVariantEnum { Info }
