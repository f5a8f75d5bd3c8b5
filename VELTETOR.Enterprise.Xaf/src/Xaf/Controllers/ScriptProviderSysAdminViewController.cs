using System;
using System.Text;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.Data;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers;

/// <summary>
/// Poskytuje akce pro správu skriptů (sestav, ...).
/// </summary>
public partial class ScriptProviderSysAdminViewController : ElrivioViewController {
    /// <summary>
    /// Inicializuje novou instanci třídy ScriptProviderSysAdminViewController.
    /// </summary>
    public ScriptProviderSysAdminViewController() {
        InitializeComponent();
    }

    /// <inheritdoc />
    public override bool OnlyForSysAdmin => true;

    /// <inheritdoc />
    protected override void OnActivated() {
        base.OnActivated();
        // Ties the action's availability to the saved state of the object space.
        UpdateScriptCacheAction.RegisterSavedObjectSpaceCriteria();
    }

    /// <inheritdoc />
    protected override void OnViewControlsCreated() {
        base.OnViewControlsCreated();
    }

    /// <inheritdoc />
    protected override void OnDeactivated() {
        base.OnDeactivated();
    }

    /// <summary>
    /// Goes through the static method so that the same reload can also be started outside this
    /// controller.
    /// </summary>
    private void UpdateScriptCacheAction_Execute(object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e) {
        UpdateScriptCache(Application, UnitOfWorkFactory);
    }

    /// <summary>
    /// Obnoví cache skriptů a pokusí se o kompilaci skriptů. Pokud kompilace selže, zobrazí chybu.
    /// </summary>
    /// <param name="application">Aplikační instance</param>
    /// <param name="unitOfWorkFactory">Továrna jednotek práci, která je použita pro doptávkáníse do databáze (do tabulky se skripty).</param>
    public static void UpdateScriptCache(XafApplication application, IUnitOfWorkFactory unitOfWorkFactory) {
        // The unit of work stays open for the whole reload and compile and is disposed whether or
        // not compilation succeeds.
        using(unitOfWorkFactory.CreateUnitOfWork()) {
            string caption = "Kompilace skriptů";
            try {
                application.ShowWaitForm();
                // Reloads the stored scripts and compiles them all; any compilation failure
                // surfaces as an exception and skips the success message.
                unitOfWorkFactory.EnableScripting(throwExpcetionOnCompilationError: true, recreateCache: true);
                application.ShowInfo("Všechny skripty jsou kompilovatelné a připravené na použití.", caption);
            } catch(Exception e) {
                // The wait form is hidden here before the message box is shown, so the error
                // dialog is not hidden behind it or blocked by it; the finally block then hides it
                // a second time.
                application.HideWaitForm();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Kompilace se nezdařila!");
                sb.AppendLine();
                sb.AppendLine(e.Message);
                IndependentMessageBox.Show(application, sb.ToString(), caption);
            } finally {
                application.HideWaitForm();
            }
        }
    }
}
