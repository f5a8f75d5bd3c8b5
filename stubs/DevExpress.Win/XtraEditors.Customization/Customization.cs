// Stands in for DevExpress.XtraEditors.Customization (the base of the customization forms where the user picks
// columns and fields), written from this project's callers.
namespace DevExpress.XtraEditors.Customization
{
    public class CustomizationFormBase : XtraForm { }
}
