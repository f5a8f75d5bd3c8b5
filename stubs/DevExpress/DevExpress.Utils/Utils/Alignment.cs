// Stands in for DevExpress.Utils' HorzAlignment, VertAlignment and WordWrap, written from this project's callers: how a
// text or caption is aligned and wrapped (the application model's layout captions and the WinForms appearances).
namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center }

    public enum VertAlignment { Default, Top, Center }

    public enum WordWrap { Default, Wrap, NoWrap }
}
