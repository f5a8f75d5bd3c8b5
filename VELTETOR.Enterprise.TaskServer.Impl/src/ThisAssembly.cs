partial class ThisAssembly
{
    /// <summary>
    /// Repository and version details held as compile-time constants; because they are const
    /// fields, their values are copied into any code that references them when that code is
    /// compiled.
    /// </summary>
    public class Git
    {
        public const bool IsDirty = false;
        /// <summary>
        /// Text form of IsDirty, kept in step with the boolean by hand.
        /// </summary>
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = "git@git.example:team/sdk/Enterprise.git";
        public const string Branch = "master";
        public const string Commit = "c3158070";
        public const string Sha = "c315807092dcc1b9ee126e10a326cb2ae44f81d4";
        public const string CommitDate = "2026-02-17T14:42:49+01:00";
        public const string Commits = "0";
        public const string Tag = "v2026.0.8";
        public const string BaseTag = "v2026.0.8";

        public partial class BaseVersion
        {
            public const string Major = "2026";
            public const string Minor = "0";
            public const string Patch = "8";
        }

        public partial class SemVer
        {
            public const string Major = "2026";
            public const string Minor = "0";
            public const string Patch = "8";
            /// <summary>
            /// Label and DashLabel are empty here, so appending either one to Major.Minor.Patch
            /// adds nothing.
            /// </summary>
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
        }
    }
}
