namespace MiraDex.UI.Controls.Card;

/// <summary>
/// M is the first member, so it is the value of default(ObvotoCardSizeEnum).
/// </summary>
public enum ObvotoCardSizeEnum { M, L }
