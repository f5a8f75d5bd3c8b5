/*
 * Exposes a template's IRollingHint and a read-only flag for whether the context assistant is
 * visible.
 */
using VELTETOR.Enterprise.UI.Notification;

namespace VELTETOR.Enterprise.UI.XafTemplates
{
    public interface IContextAssistantTemplate
    {
        IRollingHint RollingHint { get; }
        bool IsContextAssistantVisible { get; }
    }
}
