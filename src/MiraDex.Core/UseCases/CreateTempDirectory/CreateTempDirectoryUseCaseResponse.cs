/*
 * Holds the paths produced for one collection run: a base directory, the support info and
 * attachments directories with their zip file paths, and a timestamp; every value is a nullable
 * string that stays null until set.
 */
namespace MiraDex.Core.UseCases.CreateTempDirectory
{
    public class CreateTempDirectoryUseCaseResponse
    {
        #region Properties

        public string? BaseDirectoryPath
        {
            get;
            set;
        }

        public string? SupportInfoDirectoryPath
        {
            get;
            set;
        }

        public string? SupportInfoZipFilePath
        {
            get;
            set;
        }

        public string? AttachmentsDirectoryPath
        {
            get;
            set;
        }

        public string? AttachmentsZipFilePath
        {
            get;
            set;
        }

        public string? Timestamp
        {
            get;
            set;
        }

        #endregion
    }
}
