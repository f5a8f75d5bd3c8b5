/*
 * Window controller base for the Windows Forms client. It exposes the application as
 * BaseWinApplication, converting it on first access and caching the result. It also supplies a
 * WinXafActionFactory, hidden from IntelliSense, as its action factory.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.XtraRichEdit;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Actions;
using VELTETOR.Enterprise.Xaf.Win.Code;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers.Base
{
    public class ElrivioWinWindowController : ElrivioWindowController
    {
        private BaseWinApplication _elrivioApplication;
        /// <summary>
        /// Lazily converted with ??=; if the conversion returns null, it is attempted again on each
        /// access.
        /// </summary>
        public BaseWinApplication ElrivioApplication => _elrivioApplication ??= Application.ToElrivioXafWinApplication();

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override XafActionFactory CreateXafActionFactory() => new WinXafActionFactory(this);
    }
}
