/*
 * Holds version-check data for an update: old, new and current versions as System.Version, a build
 * string, OS version bounds, supported platforms, and file, download and release-notes addresses;
 * every member is nullable and unset by default.
 */
using System.Diagnostics.CodeAnalysis;

namespace MiraDex.Core.UseCases.UpdateApplication
{
    [ExcludeFromCodeCoverage]

    public class GetVersionApplicationResponse
    {
        #region Properties

        public System.Version? OldVersion { get; set; }

        public System.Version? NewVersion { get; set; }

        public System.Version? Version { get; set; }

        public string? Build { get; set; }

        public System.Version? SupportedOSVersionGT { get; set; }

        public System.Version? SupportedOSVersionLT { get; set; }

        public string? SupportedPlatforms { get; set; }

        public string? FileURL { get; set; }

        public string? DownloadURL { get; set; }

        public string? ReleaseNotesURL { get; set; }

        #endregion
    }
}
