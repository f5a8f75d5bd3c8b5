internal partial class ThisAssembly
{
  public partial class Git
  {
    public partial class SemVer
    {
      public const string Major = "26";
      public const string Minor = "1";
      /// <summary>
      /// Patch 85 equals the base Patch 1 plus Commits 84.
      /// </summary>
      public const string Patch = "85";
      public const string Label = "";
      public const string DashLabel = "";
      public const string Source = "Tag";
    }
  }
}
