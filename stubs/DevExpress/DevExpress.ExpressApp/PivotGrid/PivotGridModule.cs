// Stands in for DevExpress.ExpressApp.PivotGrid.PivotGridModule, written from this project's callers: the platform-
// neutral pivot grid module that 027's builder adds before its WinForms half.
namespace DevExpress.ExpressApp.PivotGrid
{
    public sealed class PivotGridModule : ModuleBase
    {
    }
}
