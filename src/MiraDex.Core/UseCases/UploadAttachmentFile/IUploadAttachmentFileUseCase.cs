namespace MiraDex.Core.UseCases.UploadAttachmentFile;

/// <summary>
/// Defines a use case for uploading an attachment file from a source to a destination.
/// </summary>
/// <remarks>
/// Implementations of this interface are responsible for handling the logic required to upload an attachment file, such as validating file paths, managing file transfer, and handling errors. This interface is typically used in scenarios where file attachments need to be processed or uploaded as part of a workflow, such as support ticket submission.
/// </remarks>
public interface IUploadAttachmentFileUseCase
{
    Task<bool> Execute(string sourceFileName, string destinationFileName);
}
