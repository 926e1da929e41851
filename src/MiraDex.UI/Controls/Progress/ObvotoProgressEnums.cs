namespace MiraDex.UI.Controls.Progress;

/// <summary>
/// Enum defaults are the first members, but ObvotoProgressRing registers M as its default Size, not
/// S.
/// </summary>
public enum ObvotoProgressContextEnum { Solid, Overlay }
public enum ObvotoProgressSizeEnum { S, M }
public enum ObvotoProgressVariantEnum { Standard, Accent }
