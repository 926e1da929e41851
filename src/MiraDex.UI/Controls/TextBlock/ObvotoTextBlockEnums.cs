namespace MiraDex.UI.Controls.TextBlock;

/// <summary>
/// Each enum's first member is its default value, for example Primary for colour.
/// </summary>
public enum ObvotoTextBlockBreakpointEnum { M, XL }
public enum ObvotoTextBlockColorEnum { Primary, Secondary, Placeholder, OnDark, Accent, Negative, Info }
public enum ObvotoTextBlockSizeEnum { XS, S, M, L }
public enum ObvotoTextBlockVariantEnum { Display, Heading, Body }
public enum ObvotoTextBlockWeightEnum { Regular, Bold }
