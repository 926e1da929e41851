using System.Diagnostics.CodeAnalysis;

namespace MiraDex.Core.WebSocket
{
    /// <summary>
    /// Non-generic form used when a report carries no extra content.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ProgressReport : ProgressReport<object?>
    {
    }

    [ExcludeFromCodeCoverage]
    public class ProgressReport<T>
    {
        #region Properties

        /// <summary>
        ///     Gets or sets the current.
        /// </summary>
        public long Current
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the percentage complete.
        /// </summary>
        public long PercentageComplete
        {
            // Whole percent, 0 to 100 when Current does not exceed Total.
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the total.
        /// </summary>
        public long? Total
        {
            // Defaults to zero rather than null, so a consumer dividing by Total must guard
            // against zero.
            get;
            set;
        } = 0;

        /// <summary>
        /// Gets or sets the additional content.
        /// </summary>
        public T? AdditionContent
        {
            get;
            set;
        }

        #endregion
    }
}
