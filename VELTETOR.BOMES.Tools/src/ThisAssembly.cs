/// <summary>
/// Exposes repository state and version numbers as compile-time constants in nested classes, so
/// they can be read without any lookup at run time.
/// </summary>
internal class ThisAssembly
{
    public ThisAssembly()
    {
    }
    public class Git
    {
        public const bool IsDirty = false;

        /// <summary>
        /// This holds the same fact as IsDirty, in text form.
        /// </summary>
        public const string IsDirtyString = "false";

        public const string RepositoryUrl = "git@git.example:Products/bomes/bomes.git";

        public const string Branch = "undefined";

        public const string Commit = "c92a14c0";

        public const string Sha = "c92a14c04c08f4ead51a5b6a6374da13e53f66eb";

        public const string CommitDate = "2026-02-19T09:28:23+01:00";

        public const string Commits = "84";

        /// <summary>
        /// Combines the base tag, the number of commits since it and the short commit hash.
        /// </summary>
        public const string Tag = "v26.1.1-84-gc92a14c0";

        public const string BaseTag = "v26.1.1";

        public Git()
        {
        }

        public class BaseVersion
        {
            public const string Major = "26";
            public const string Minor = "1";
            public const string Patch = "1";

            public BaseVersion()
            {
            }
        }

        public class SemVer
        {
            public const string Major = "26";
            public const string Minor = "1";
            /// <summary>
            /// The patch number is the base patch plus Commits, 1 + 84 = 85, while Major and Minor
            /// match BaseVersion. Source records that the numbers came from the tag.
            /// </summary>
            public const string Patch = "85";
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
            public SemVer()
            {
            }
        }
    }
}
