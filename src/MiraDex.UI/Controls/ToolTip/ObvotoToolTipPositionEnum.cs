namespace MiraDex.UI.Controls.ToolTip;

/// <summary>
/// None is listed first, so it is the default position.
/// </summary>
public enum ObvotoToolTipPositionEnum { None, Top }
