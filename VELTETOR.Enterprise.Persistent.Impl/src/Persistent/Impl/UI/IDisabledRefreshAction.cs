namespace VELTETOR.Enterprise.Persistent.Impl.UI
{
    /// <summary>
    /// Views of objects implementing this interface have the Refresh action turned off (dialogs
    /// whose state a refresh would lose).
    /// </summary>
    public interface IDisabledRefreshAction
    {
    }
}
