/*
 * Win module contract combining the shared module and view-logic interfaces with an accessor for
 * the Win editor handler.
 */
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.Editors;

namespace VELTETOR.Enterprise.Xaf.Win
{
    public interface IElrivioXafModuleWin: IElrivioXafModule, IViewLogicProvider
    {
        IElrivioEditorHandlerWin GetEditorHandlerWin();
    }
}
