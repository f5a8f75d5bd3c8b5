// Stands in for DevExpress.Accessibility (accessibility objects named in editor registrations), written from this
// project's callers.
namespace DevExpress.Accessibility
{
    public class BaseAccessible { }
    public class BaseEditAccessible : BaseAccessible { }
    public class TextEditAccessible : BaseEditAccessible { }
    public class PopupEditAccessible : TextEditAccessible { }
}
