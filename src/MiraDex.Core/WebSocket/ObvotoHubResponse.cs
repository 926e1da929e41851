/*
 * Result envelope of RunWithCancellationToken: Status gives the outcome, Result is set only on
 * Success.
 */
using System.Diagnostics.CodeAnalysis;
using MiraDex.Core.Exceptions;

namespace MiraDex.Core.WebSocket
{
    [ExcludeFromCodeCoverage]
    public class ObvotoHubResponse<T>
    {
        #region Properties

        public ObvotoHubResponseStatusEnum Status
        {
            get;
            set;
        }

        /// <summary>
        /// Set only when an exception produced Failed; stays null when Failed comes from an unknown
        /// connection id.
        /// </summary>
        public ExceptionCode? ErrorCode
        {
            get;
            set;
        }

        public T? Result
        {
            get;
            set;
        }

        #endregion
    }
}
