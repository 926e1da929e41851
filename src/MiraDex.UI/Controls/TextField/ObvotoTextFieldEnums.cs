namespace MiraDex.UI.Controls.TextField;

/// <summary>
/// An unset prefix or suffix is None, and an unset size is S.
/// </summary>
public enum ObvotoTextFieldPrefixEnum { None }
public enum ObvotoTextFieldSizeEnum { S, M }
public enum ObvotoTextFieldSuffixEnum { None }
