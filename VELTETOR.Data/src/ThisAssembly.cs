using System;

/// <summary>
/// Build-time constants describing the source state and version this assembly was built from.
/// </summary>
internal class ThisAssembly
{
    public ThisAssembly()
    {
    }

    public class Git
    {
        /// <summary>
        /// Indicates whether the working directory was dirty (had uncommitted changes) when building.
        /// </summary>
        public const bool IsDirty = false && !(
            "$(ContinuousIntegrationBuild)" == "true" ||
            "$(GITHUB_ACTIONS)" == "true" ||
            "$(TF_BUILD)" == "true" );
        /// <summary>
        /// Indicates whether the working directory was dirty (had uncommitted changes) when building.
        /// </summary>
        public const string IsDirtyString = "false";
        /// <summary>
        /// The URL of the Git repository, if any.
        /// </summary>
        public const string RepositoryUrl = "git@git.vendor.example:sdk/extensions/data.git";
        /// <summary>
        /// Gets the current branch.
        /// </summary>
        public const string Branch = "master";
        /// <summary>
        /// Gets the current commit.
        /// </summary>
        public const string Commit = "139e888";
        /// <summary>
        /// Gets the full SHA-1 object name of the current commit.
        /// </summary>
        public const string Sha = "139e888656b41106e1347723360fb5860d79ff5e";
        /// <summary>
        /// Gets the commit date of the current commit in ISO 8601 format.
        /// </summary>
        public const string CommitDate = "2025-11-18T10:34:29+01:00";
        /// <summary>
        /// Gets the number of commits in total.
        /// </summary>
        public const string Commits = "0";
        /// <summary>
        /// Gets the most recent tag name, if any, otherwise empty string.
        /// </summary>
        public const string Tag = "v10.0.3";
        /// <summary>
        /// Gets the most recent tag name, or the commit if none.
        /// </summary>
        public const string BaseTag = "v10.0.3";

        /// <summary>
        /// Base Version (MajorMinorPath).
        /// </summary>
        public class BaseVersion
        {
            /// <summary>
            /// The version parts are kept as strings, so they must be parsed before any numeric
            /// comparison. For example, comparing "10" and "9" as text puts "10" first.
            /// </summary>
            public const string Major = "10";
            public const string Minor = "0";
            public const string Patch = "3";
        }

        /// <summary>
        /// SemVer (Semantic Versioning).
        /// </summary>
        public class SemVer
        {
            /// <summary>
            /// SemVer Major version.
            /// </summary>
            public const string Major = "10";
            /// <summary>
            /// SemVer Minor version.
            /// </summary>
            public const string Minor = "0";
            /// <summary>
            /// SemVer Patch version.
            /// </summary>
            public const string Patch = "3";
            /// <summary>
            /// SemVer Label version (empty string, if not present).
            /// </summary>
            public const string Label = "";
            /// <summary>
            /// SemVer dashed-label version (empty string, if not present).
            /// </summary>
            public const string DashLabel = "";
            /// <summary>
            /// SemVer source - Branch (!Branch &lt;branch-name&gt; is used), Tag (!Tag is used), or PrefixLabel (see PrefixLabel setting).
            /// </summary>
            public const string Source = "Tag";
        }
    }
}
