/*
 * Exposes build-time repository metadata as compile-time constants: whether the working tree was
 * dirty, the repository location, branch, commit hash and date, and the tag, with its version
 * split into major, minor and patch strings. Warnings are disabled for the whole file.
 */
#pragma warning disable
static class ThisAssembly
{
    public static partial class Git
    {
        /// <summary>
        /// 0 != 0 is a constant false expression, so IsDirty stays a bool constant; IsDirtyString
        /// carries the same value as text.
        /// </summary>
        public const bool IsDirty = 0 != 0;
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = "git@git.example:sdk/extensions/data.git";
        public const string Branch = "master";
        public const string Commit = "139e888";
        public const string Sha = "139e888656b41106e1347723360fb5860d79ff5e";
        public const string CommitDate = "2025-11-18T10:34:29+01:00";
        public const string Commits = "0";
        public const string Tag = "v10.0.3";
        public const string BaseTag = "v10.0.3";

        public static partial class BaseVersion
        {
            public const string Major = "10";
            public const string Minor = "0";
            public const string Patch = "3";
        }

        public static partial class SemVer
        {
            public const string Major = "10";
            public const string Minor = "0";
            public const string Patch = "3";
            /// <summary>
            /// Empty Label and DashLabel mean the semantic version has no prerelease part; Source
            /// records where the numbers came from.
            /// </summary>
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
        }
    }
}
