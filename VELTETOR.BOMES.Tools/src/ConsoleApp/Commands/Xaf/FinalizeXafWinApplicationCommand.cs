/*
 * Gives the shared finalize command this product's Win XAF application, built through the console
 * variant of the application builder.
 */
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.UniversalConsole.Win.Commands;

namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands.Xaf
{
    public class FinalizeXafWinApplicationCommand : BaseFinalizeXafWinApplicationCommand
    {
        protected override BaseWinApplication GetXafApplication()
        {
            return XAF.Win.ApplicationBuilder.CreateForConsole()
              .BuildApplicationForConsoleCommand(); ;
        }
    }
}
