namespace MiraDex.Core.UseCases;

/// <summary>
/// Specifies the possible outcomes for a collection operation executed by the use case.
/// </summary>
/// <remarks>
/// The CollectUseCaseResponseStatusEnum enumeration is used to indicate whether a requested collection operation was successful or
/// encountered an error. This enables calling code to handle results in a clear and structured manner, supporting
/// exhaustive switch statements or conditional logic for different outcomes. Extend this enumeration if additional use
/// case-specific response statuses are required.
/// </remarks>
public enum CollectUseCaseResponseStatusEnum
{
    /// <summary>
    /// Any value other than Success means collection did not run as requested.
    /// </summary>
    Success,
    /// <summary>
    /// Returned when the support info directory path given for collection cannot be used.
    /// </summary>
    InvalidSupportInfoDirectoryPath,
    CreateTempDirectoryFailed,
    UnknownError
}
