/// <summary>
/// Build-time repository and version constants; every member is a compile-time const, so
/// referencing assemblies embed the values when they compile and keep them until rebuilt. The
/// string members hold text forms, such as "false" for the dirty flag, for places that need a
/// string rather than a bool or number.
/// </summary>
internal class ThisAssembly
{
    /// <summary>
    /// Provides access to Git related information.
    /// </summary>
    public class Git
    {
        /// <summary>Returns 'false'.</summary>
        public const bool IsDirty = false;
        /// <summary>Returns 'false'.</summary>
        public const string IsDirtyString = "false";
        /// <summary>Returns the repository URL.</summary>
        public const string RepositoryUrl = "git@git.vendor.example:team/sdk/Enterprise.git";
        /// <summary>Returns 'master'.</summary>
        public const string Branch = "master";
        /// <summary>Returns 'c3158070'.</summary>
        public const string Commit = "c3158070";
        /// <summary>Returns 'c315807092dcc1b9ee126e10a326cb2ae44f81d4'.</summary>
        public const string Sha = "c315807092dcc1b9ee126e10a326cb2ae44f81d4";
        /// <summary>Returns '2026-02-17T14:42:49+01:00'.</summary>
        public const string CommitDate = "2026-02-17T14:42:49+01:00";
        /// <summary>Returns '0'.</summary>
        public const string Commits = "0";
        /// <summary>Returns 'v2026.0.8'.</summary>
        public const string Tag = "v2026.0.8";
        /// <summary>Returns 'v2026.0.8'.</summary>
        public const string BaseTag = "v2026.0.8";

        /// <summary>
        /// Provides access to base version as specified in `version.json`.
        /// </summary>
        public class BaseVersion
        {
            /// <summary>Returns '2026'.</summary>
            public const string Major = "2026";
            /// <summary>Returns '0'.</summary>
            public const string Minor = "0";
            /// <summary>Returns '8'.</summary>
            public const string Patch = "8";
        }
    
        /// <summary>
        /// Provides access to the semantic version.
        /// </summary>
        public class SemVer
        {
            /// <summary>Returns '2026'.</summary>
            public const string Major = "2026";
            /// <summary>Returns '0'.</summary>
            public const string Minor = "0";
            /// <summary>Returns '8'.</summary>
            public const string Patch = "8";
            /// <summary>Returns ''.</summary>
            public const string Label = "";
            /// <summary>Returns ''.</summary>
            public const string DashLabel = "";
            /// <summary>Returns 'Tag'.</summary>
            public const string Source = "Tag";
        }
    }
}
