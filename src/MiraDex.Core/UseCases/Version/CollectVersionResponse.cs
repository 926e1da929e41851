/*
 * Carries the collected library versions as a list of entries, each with an optional key, name and
 * version string.
 */
using System.Diagnostics.CodeAnalysis;

namespace MiraDex.Core.UseCases.Version
{
    [ExcludeFromCodeCoverage]
    public class CollectVersionResponse
    {
        #region Properties

        /// <summary>
        /// Starts as an empty list, so an empty result is [] rather than null.
        /// </summary>
        public List<LibraryVersion> LibraryVersions { get; set; } = [];

        #endregion
    }

    [ExcludeFromCodeCoverage]
    public class LibraryVersion
    {
        #region Properties

        public string? Key
        {
            get;
            set;
        }

        public string? Name
        {
            get;
            set;
        }

        public string? Version
        {
            get;
            set;
        }

        #endregion
    }
}
