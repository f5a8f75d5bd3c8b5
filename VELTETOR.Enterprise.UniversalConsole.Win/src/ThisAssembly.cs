/// <summary>
/// Provides compile-time access to assembly metadata, including properties from
/// the process' project file (e.g. project name, all <PropertyGroup> properties,
/// as well as any <Constant> items), without having to use reflection.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("PrecompileThisAssembly", "1.2.0.5")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
class ThisAssembly {

  /// <summary>
  /// Git related constants.
  /// </summary>
  public partial class Git {
    /// <summary>
    /// Generated at build time from the repository state. Edits are lost when the file is
    /// regenerated.
    /// </summary>
    public const bool IsDirty = false;
    public const string IsDirtyString = "false";
    public const string RepositoryUrl = "git@git.example:sdk/enterprise.git";
    public const string Branch = "master";
    public const string Commit = "c3158070";
    public const string Sha = "c315807092dcc1b9ee126e10a326cb2ae44f81d4";
    public const string CommitDate = "2026-02-17T14:42:49+01:00";
    public const string Commits = "0";
    public const string Tag = "v2026.0.8";
    public const string BaseTag = "v2026.0.8";
  }

  /// <summary>
  /// Base product version information.
  /// </summary>
  public partial class Git {
    /// <summary>
    /// The base version is split from the base tag into string parts.
    /// </summary>
    public class BaseVersion {
      public const string Major = "2026";
      public const string Minor = "0";
      public const string Patch = "8";
    }
  }

  /// <summary>
  /// SemVer compatible version information.
  /// </summary>
  public partial class Git {
    /// <summary>
    /// Source "Tag" means these parts come from the tag. Label and DashLabel are empty because the
    /// tag has no prerelease label.
    /// </summary>
    public class SemVer {
      public const string Major = "2026";
      public const string Minor = "0";
      public const string Patch = "8";
      public const string Label = "";
      public const string DashLabel = "";
      public const string Source = "Tag";
    }
  }
}
