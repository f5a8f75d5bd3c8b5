    partial class ThisAssembly
    {
        /// <summary>
        /// Build-time source-control constants; being const, their values are copied into any
        /// assembly that references them.
        /// </summary>
        public class Git
        {
            public const System.Boolean IsDirty = false;
            /// <summary>
            /// String form of IsDirty, for places that need a string constant.
            /// </summary>
            public const System.String IsDirtyString = "false";
            public const System.String RepositoryUrl = "git@git.example:ES/SDK/extensions/xpo.git";
            public const System.String Branch = "master";
            public const System.String Commit = "9c7dd4f";
            public const System.String Sha = "9c7dd4f459060882aae88f6e51cf7c6f9e5e4c64";
            public const System.String CommitDate = "2025-11-18T10:39:41+01:00";
            /// <summary>
            /// Commit count kept as a string, like the other version fields.
            /// </summary>
            public const System.String Commits = "0";
            public const System.String Tag = "v10.0.3";
            public const System.String BaseTag = "v10.0.3";

            public class BaseVersion
            {
                public const System.String Major = "10";
                public const System.String Minor = "0";
                public const System.String Patch = "3";
            }

            public class SemVer
            {
                public const System.String Major = "10";
                public const System.String Minor = "0";
                public const System.String Patch = "3";
                public const System.String Label = "";
                /// <summary>
                /// Label with a leading dash when it is non-empty; both are empty here, so the
                /// version has no suffix.
                /// </summary>
                public const System.String DashLabel = "";
                /// <summary>
                /// Records that the version numbers were read from the tag.
                /// </summary>
                public const System.String Source = "Tag";
            }
        }
    }
