namespace MiraDex.Upgrader.Common;

/// <summary>
/// The state of one upgrade step, read by the StepStateTo… converters.
/// </summary>
public enum StepState
{
    Pending,
    Active,
    Completed,
    Failed
}
