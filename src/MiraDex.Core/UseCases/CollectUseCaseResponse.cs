/*
 * Pairs a collection status with the temporary directory paths, which stay null until assigned.
 */
using MiraDex.Core.UseCases.CreateTempDirectory;

namespace MiraDex.Core.UseCases
{
    public class CollectUseCaseResponse
    {
        #region Properties

        public CollectUseCaseResponseStatusEnum Status
        {
            get;
            set;
        }

        public CreateTempDirectoryUseCaseResponse? TempDirectory
        {
            get;
            set;
        }

        #endregion
    }
}
