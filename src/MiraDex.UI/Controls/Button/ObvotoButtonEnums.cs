namespace MiraDex.UI.Controls.Button;

public enum ObvotoButtonContextEnum { Solid, Overlay }
/// <summary>
/// ObvotoChipButton uses the same size steps as ObvotoButton.
/// </summary>
public enum ObvotoButtonSizeEnum { S, M, L }
public enum ObvotoButtonVariantEnum { Standard, Accent, Quiet, Primary, Danger }
public enum ObvotoButtonRoundingEnum { Default, Full }
