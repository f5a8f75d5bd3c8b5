/// <summary>
/// Holds source-control build metadata as compile-time constants in nested classes: Git gives the
/// commit, branch, tag and dirty state, while BaseVersion and SemVer split the version into string
/// parts.
/// </summary>
class ThisAssembly
{
    public class Git
    {
        public const string RepositoryUrl = "git@git.example:team/sdk/extensions/webapi.git";
        public const string Branch = "master";
        public const string Commit = "fc338ba";
        public const string Sha = "fc338baf9dbdc535b00bbaa3b5929f2493d4576b";
        public const string CommitDate = "2025-11-19T13:55:57+01:00";
        public const string Tag = "v10.0.7";
        public const string BaseTag = "v10.0.7";
        public const string Commits = "0";
        public const bool IsDirty = false;
        /// <summary>
        /// Carries the same value as IsDirty, but as text rather than a bool.
        /// </summary>
        public const string IsDirtyString = "false";

        public class BaseVersion
        {
            public const string Major = "10";
            public const string Minor = "0";
            public const string Patch = "7";
        }

        public class SemVer
        {
            public const string Major = "10";
            public const string Minor = "0";
            public const string Patch = "7";
            /// <summary>
            /// Label and DashLabel are empty here, so the semantic version carries no suffix.
            /// </summary>
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
        }
    }
}
