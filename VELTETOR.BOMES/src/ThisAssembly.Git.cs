internal partial class ThisAssembly
{
  public partial class Git
  {
    public const bool IsDirty = false;
    /// <summary>
    /// Holds the same value as IsDirty as text, so keep the two in step.
    /// </summary>
    public const string IsDirtyString = "false";
    public const string RepositoryUrl = "git@git.example:Products/bomes/bomes.git";
    public const string Branch = "undefined";
    public const string Commit = "c92a14c0";
    /// <summary>
    /// Full form of Commit, which is its first eight characters.
    /// </summary>
    public const string Sha = "c92a14c04c08f4ead51a5b6a6374da13e53f66eb";
    public const string CommitDate = "2026-02-19T09:28:23+01:00";
    public const string Commits = "84";
    /// <summary>
    /// Git describe form: BaseTag, then Commits 84, then "g" plus the abbreviated Commit.
    /// </summary>
    public const string Tag = "v26.1.1-84-gc92a14c0";
    public const string BaseTag = "v26.1.1";
  }
}
