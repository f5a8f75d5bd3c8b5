using System.Reflection;

[assembly: AssemblyVersion(ThisAssembly.Git.BaseVersion.Major + "." + ThisAssembly.Git.BaseVersion.Minor + "." + ThisAssembly.Git.BaseVersion.Patch + ".0")]
[assembly: AssemblyFileVersion(ThisAssembly.Git.SemVer.Major + "." + ThisAssembly.Git.SemVer.Minor + "." + ThisAssembly.Git.SemVer.Patch + "." + ThisAssembly.Git.Commits)]
[assembly: AssemblyInformationalVersion(ThisAssembly.Git.SemVer.Major + "." + ThisAssembly.Git.SemVer.Minor + "." + ThisAssembly.Git.SemVer.Patch + ThisAssembly.Git.SemVer.DashLabel + "+" + ThisAssembly.Git.Commit)]

/// <summary>
/// Provides compile time access to data from Git, and auto-updating semantic versions.
/// </summary>
internal class ThisAssembly
{
	/// <summary>
	/// Provides compile time access to data from Git.
	/// </summary>
	public class Git
	{
		/// <summary>
		/// The output of <c>git log -1 --format=%h</c>.
		/// </summary>
		public const string Commit = "139e888";
		/// <summary>
		/// The output of <c>git log -1 --format=%H</c> which is the full SHA.
		/// </summary>
		public const string Sha = "139e888656b41106e1347723360fb5860d79ff5e";
		/// <summary>
		/// The output of <c>git log -1 --format=%ci</c>.
		/// </summary>
		public const string CommitDate = "2025-11-18T10:34:29+01:00";
		/// <summary>
		/// The output of <c>git rev-list HEAD --count</c>.
		/// </summary>
		public const string Commits = "0";
		/// <summary>
		/// The output of <c>git describe --tags --abbrev=0 HEAD</c>.
		/// </summary>
		public const string Tag = "v10.0.3";
		/// <summary>
		/// The output of <c>git describe --tags --abbrev=0 HEAD</c>.
		/// </summary>
		public const string BaseTag = "v10.0.3";
		/// <summary>
		/// The output of <c>git config --get remote.origin.url</c>.
		/// </summary>
		public const string RepositoryUrl = "git@git.example:sdk/extensions/data.git";
		/// <summary>
		/// The output of <c>git status --porcelain</c>.
		/// </summary>
		public const bool IsDirty = false;
		/// <summary>
		/// The output of <c>git status --porcelain</c>.
		/// </summary>
		public const string IsDirtyString = "false";
		/// <summary>
		/// The output of <c>git log -1 --format=%D --date-order</c> or <c>git name-rev --name-only HEAD</c> or <c>.git/HEAD</c> or evn variables <c>CI_COMMIT_REF_NAME</c>, <c>GITHUB_REF</c>, <c>BUILD_SOURCEBRANCH</c>, <c>BUILD_SOURCEBRANCHNAME</c>, <c>TEAMCITY_GIT_BRANCH</c>.
		/// </summary>
		public const string Branch = "master";

		/// <summary>
		/// Semantic version details.
		/// </summary>
		public class SemVer
		{
			/// <summary>
			/// Gets the Major part.
			/// </summary>
			public const string Major = "10";

			/// <summary>
			/// Gets the Minor part.
			/// </summary>
			public const string Minor = "0";

			/// <summary>
			/// Gets the Patch part.
			/// </summary>
			public const string Patch = "3";

			/// <summary>
			/// Gets the Label of a pre-release, or an empty string otherwise.
			/// </summary>
			public const string Label = "";

			/// <summary>
			/// Gets the pre-release label with a dash prefix, or an empty string otherwise.
			/// </summary>
			public const string DashLabel = "";

			/// <summary>
			/// Gets whether the version is coming from tag or fallback to formatting.
			/// </summary>
			public const string Source = "Tag";
		}

		/// <summary>
		/// Version details derived from <see cref="Tag"/>.
		/// </summary>
		public class BaseVersion
		{
			/// <summary>
			/// Gets the Major part.
			/// </summary>
			public const string Major = "10";

			/// <summary>
			/// Gets the Minor part.
			/// </summary>
			public const string Minor = "0";

			/// <summary>
			/// Gets the Patch part.
			/// </summary>
			public const string Patch = "3";
		}
	}
}
