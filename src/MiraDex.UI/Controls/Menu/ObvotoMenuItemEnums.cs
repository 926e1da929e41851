namespace MiraDex.UI.Controls.Menu;

/// <summary>
/// None is listed first, so it is the default prefix.
/// </summary>
public enum ObvotoMenuItemPrefixEnum { None, Icon }
public enum ObvotoMenuItemSizeEnum { M }
