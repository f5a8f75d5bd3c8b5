internal partial class ThisAssembly
{
  public partial class Git
  {
    public partial class BaseVersion
    {
      /// <summary>
      /// Strings matching BaseTag v26.1.1; parse before comparing, since "10" sorts before "9".
      /// </summary>
      public const string Major = "26";
      public const string Minor = "1";
      public const string Patch = "1";
    }
  }
}
