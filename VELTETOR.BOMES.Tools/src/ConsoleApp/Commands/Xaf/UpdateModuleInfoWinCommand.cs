/*
 * Gives the shared module-info update command this product's Win XAF application, built for
 * console use.
 */
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.UniversalConsole.Win.Commands;

namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands.Xaf
{
    public class UpdateModuleInfoWinCommand : BaseUpdateModuleInfoWinCommand
    {
        protected override BaseWinApplication GetXafApplication()
        {
            return XAF.Win.ApplicationBuilder.CreateForConsole()
              .BuildApplicationForConsoleCommand();
        }
    }
}
