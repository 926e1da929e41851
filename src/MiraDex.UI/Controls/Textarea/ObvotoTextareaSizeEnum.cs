namespace MiraDex.UI.Controls.Textarea;

/// <summary>
/// S is listed first, so an unset size is S.
/// </summary>
public enum ObvotoTextareaSizeEnum { S, M }
