namespace MiraDex.UI.Controls.Field;

/// <summary>
/// Each enum has a single member, which is also its default value.
/// </summary>
public enum ObvotoFieldLabelIndicatorEnum { None }
public enum ObvotoFieldLabelWeightEnum { Regular }
