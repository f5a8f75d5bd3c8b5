using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    public interface ITitleProvider : ICodeIdentifiedObject
    {
        string Name { get; set; }

        string ComposeTitle();

#if !NETFRAMEWORK
        /// <summary>
        /// A nonblank Name overrides the composed title; ComposeTitle runs only when Name is null
        /// or whitespace.
        /// </summary>
        string GetTitle()
        {
            if (!string.IsNullOrWhiteSpace(Name))
            {
                return Name;
            }
            return ComposeTitle();
        }
#endif
    }

#if NETFRAMEWORK
    // .NET Framework has no default interface members: GetTitle is an extension there.
    public static class ITitleProviderExtension
    {
        public static string GetTitle(this ITitleProvider titleProvider)
        {
            if (!string.IsNullOrWhiteSpace(titleProvider.Name))
            {
                return titleProvider.Name;
            }
            return titleProvider.ComposeTitle();
        }
    }
#endif
}
