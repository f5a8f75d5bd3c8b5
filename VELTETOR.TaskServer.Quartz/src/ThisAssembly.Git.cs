class ThisAssembly
{
    /// <summary>
    /// Provides access to the git metadata extracted during bulid and made available to the compiler as
    /// assembly metadata attributes.
    /// </summary>
    public class Git
    {
        /// <summary>
        /// Compile-time constants, so any assembly that references them gets the values baked in at
        /// its own build and keeps them until it is rebuilt.
        /// </summary>
        public const bool IsDirty = false;
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = @"git@git.vendor.example:sdk/extensions/taskserver.git";
        public const string Branch = @"master";
        public const string Commit = @"905510b";
        public const string Sha = @"905510bb9a04161cec88738dab51ddc02f42d17c";
        public const string CommitDate = @"2026-01-06T10:12:04+01:00";
        /// <summary>
        /// Kept as a string, like the version parts below, rather than parsed to a number.
        /// </summary>
        public const string Commits = @"0";
        public const string Tag = @"v10.0.7";
        public const string BaseTag = @"v10.0.7";


        /// <summary>
        /// Provides access to the individual components of the base version extracted from the git tags.
        /// </summary>
        public class BaseVersion
        {
            public const string Major = "10";
            public const string Minor = "0";
            public const string Patch = "7";
        }

        /// <summary>
        /// Provides access to the individual components of the base version extracted from the git tags, plus the SemVer 2 labels.
        /// </summary>
        public class SemVer
        {
            public const string Major = "10";
            public const string Minor = "0";
            public const string Patch = "7";
            /// <summary>
            /// An empty label means the version carries no prerelease suffix; DashLabel is empty in
            /// the same case.
            /// </summary>
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
        }
    }
}
