/*
 * Copies a file through IFileSystem and reports success as whether the destination exists
 * afterwards.
 */
using MiraDex.Core.Plugins.FileSystem;

namespace MiraDex.Core.UseCases.UploadAttachmentFile
{
    public class UploadAttachmentFileUseCase(IFileSystem fileSystem) : IUploadAttachmentFileUseCase
    {
        #region Private Variables

        private readonly IFileSystem _fileSystem = fileSystem;

        #endregion

        #region Methods

        public Task<bool> Execute(string sourceFileName, string destinationFileName)
        {
            _fileSystem.Copy(sourceFileName, destinationFileName);

            // The work runs synchronously and the result is wrapped in a completed task, so an
            // exception from Copy is thrown directly by Execute instead of becoming false.
            return Task.FromResult(_fileSystem.Exists(destinationFileName));
        }

        #endregion
    }
}
