[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[System.Diagnostics.DebuggerNonUserCode]
[System.CodeDom.Compiler.GeneratedCode("RepoInfo.Generator", "2.4.3")]
class ThisAssembly
{
	public ThisAssembly()
	{
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	[System.Diagnostics.DebuggerNonUserCode]
	[System.CodeDom.Compiler.GeneratedCode("RepoInfo.Generator", "2.4.3")]
	public class Git
	{
        public const bool IsDirty = false;
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = "git@git.vendor.example:sdk/extensions/ecdac.git";
        public const string Branch = "master";
        public const string Commit = "f0d47b7";
        public const string Sha = "f0d47b71c5866909c760837553cc4abd8eb4f665";
        public const string CommitDate = "2025-07-29T06:47:58+02:00";
        public const string Commits = "0";
        public const string Tag = "v9.1.3";
        public const string BaseTag = "v9.1.3";
		public Git()
		{
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("RepoInfo.Generator", "2.4.3")]
		public class BaseVersion
		{
            public const string Major = "9";
            public const string Minor = "1";
            public const string Patch = "3";
			public BaseVersion()
			{
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("RepoInfo.Generator", "2.4.3")]
		public class SemVer
		{
            public const string Major = "9";
            public const string Minor = "1";
            public const string Patch = "3";
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
			public SemVer()
			{
			}
		}
	}
}
