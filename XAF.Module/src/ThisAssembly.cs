/// <summary>
/// Exposes facts about the build's version control state as compile-time constants: the dirty flag,
/// the commit identifiers, the describe-style tag, and the version numbers split into base and
/// semantic parts.
/// </summary>
internal class ThisAssembly
{
    public class Git
    {
        public const bool IsDirty = false;
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = "git@git.vendor.example:Products/bomes/bomes.git";
        public const string Branch = "undefined";
        public const string Commit = "c92a14c0";
        public const string Sha = "c92a14c04c08f4ead51a5b6a6374da13e53f66eb";
        public const string CommitDate = "2026-02-19T09:28:23+01:00";
        public const string Commits = "84";
        /// <summary>
        /// Reads as the base tag, the number of commits since it, and "g" followed by the short
        /// commit.
        /// </summary>
        public const string Tag = "v26.1.1-84-gc92a14c0";
        public const string BaseTag = "v26.1.1";
        public class BaseVersion
        {
            public const string Major = "26";
            public const string Minor = "1";
            public const string Patch = "1";
        }

        public class SemVer
        {
            public const string Major = "26";
            public const string Minor = "1";
            /// <summary>
            /// Equals the base patch 1 plus the 84 in Commits, while Major and Minor match the base
            /// tag.
            /// </summary>
            public const string Patch = "85";
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
        }
    }
}
