internal partial class ThisAssembly
{
    public partial class Git
    {
        /// <summary>
        /// Every member is a compile-time constant, so any assembly that references one gets the
        /// value copied in when it is compiled.
        /// </summary>
        public const bool IsDirty = false;
    
        /// <summary>
        /// The same dirty state as text, for code that needs a string.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "CA1823:Avoid unused private fields")]
        public const string IsDirtyString = "false";
    
        public const string RepositoryUrl = "git@git.example:team/sdk/Enterprise.git";
        
        public const string Branch = "master";
        
        /// <summary>
        /// The first eight characters of Sha below.
        /// </summary>
        public const string Commit = "c3158070";
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "CA1823:Avoid unused private fields")]
        public const string Sha = "c315807092dcc1b9ee126e10a326cb2ae44f81d4";
        
        public const string CommitDate = "2026-02-17T14:42:49+01:00";
        
        /// <summary>
        /// Counts here are stored as strings, not numbers.
        /// </summary>
        public const string Commits = "0";
        public const string Tag = "v2026.0.8";
        public const string BaseTag = "v2026.0.8";
 
        public partial class BaseVersion
            {
            
            /// <summary>
            /// The version parts are strings; parse them before comparing, since "10" sorts before
            /// "9" in ordinal string order.
            /// </summary>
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
            /// Both the label and its dashed form are empty for this build.
            /// </summary>
            public const string Label = "";
            public const string DashLabel = "";
            
            public const string Source = "Tag";
        }
    
    }
}
