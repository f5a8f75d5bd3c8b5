using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    public interface ITitleProvider : ICodeIdentifiedObject
    {
        string Name { get; set; }

        string ComposeTitle();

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
    }
}
