/// <summary>
/// Exposes build-time source-control and version facts as constants: a dirty-tree flag and its
/// string form, the repository, branch, commit identifiers, commit count and tags. The nested
/// classes hold the major, minor and patch parts of the base version and of the semantic version,
/// along with its label and source. Being const, these values are copied into any assembly that
/// reads them when that assembly is compiled.
/// </summary>
internal class ThisAssembly
{
    public class Git
    {
        public const bool IsDirty = false;
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = @"git@git.vendor.example:ES/SDK/Enterprise.git";
        public const string Branch = @"master";
        public const string Commit = @"c3158070";
        public const string Sha = @"c315807092dcc1b9ee126e10a326cb2ae44f81d4";
        public const string CommitDate = @"2026-02-17T14:42:49+01:00";
        public const string Commits = @"0";
        public const string Tag = @"v2026.0.8";
        public const string BaseTag = @"v2026.0.8";

        public class BaseVersion
        {
            public const string Major = @"2026";
            public const string Minor = @"0";
            public const string Patch = @"8";
        }

        public class SemVer
        {
            public const string Major = @"2026";
            public const string Minor = @"0";
            public const string Patch = @"8";
            public const string Label = @"";
            public const string DashLabel = @"";
            public const string Source = @"Tag";
        }
    }
}
