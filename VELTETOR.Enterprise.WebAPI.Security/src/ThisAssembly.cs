/*
 * Holds constants describing the source-control state the assembly was built from: whether the
 * working tree had uncommitted changes, the version parts, branch, commit, tag and related values,
 * all as compile-time constants readable without reflection.
 */
#pragma warning disable

internal class ThisAssembly
{
    public class Git
    {
        /// <summary>
        /// IsDirtyString is the text form of IsDirty, for places where a string constant is needed.
        /// </summary>
        public const bool IsDirty = false;
        public const string IsDirtyString = "false";
        public class BaseVersion
        {
            public const string Major = "2026";
            public const string Minor = "0";
            public const string Patch = "8";
        }
        public class SemVer
        {
            public const string Major = "2026";
            public const string Minor = "0";
            public const string Patch = "8";
            public const string Label = "";
            public const string DashLabel = "";
            /// <summary>
            /// Source records that the SemVer parts came from a tag; Label and DashLabel are empty,
            /// so the version has no pre-release suffix.
            /// </summary>
            public const string Source = "Tag";
        }
        public const string RepositoryUrl = "git@git.vendor.example:team/sdk/product.git";
        public const string Branch = "master";
        public const string Commit = "c3158070";
        public const string Sha = "c315807092dcc1b9ee126e10a326cb2ae44f81d4";
        public const string CommitDate = "2026-02-17T14:42:49+01:00";
        public const string Commits = "0";
        public const string Tag = "v2026.0.8";
        public const string BaseTag = "v2026.0.8";
    }
}
