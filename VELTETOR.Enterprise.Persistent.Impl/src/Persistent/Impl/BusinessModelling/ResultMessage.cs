/*
 * Carries a message text with a flag that marks it as a warning.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

public class ResultMessage
{
    public bool IsWarning { get; set; }

    public string Text { get; set; }
}
