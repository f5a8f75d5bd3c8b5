namespace VELTETOR.BOMES.Persistent
{
    public abstract partial class ProcessingNode
    {
    }
}
