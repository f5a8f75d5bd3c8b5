/*
 * Edits float percentage values with a spin edit that steps by 0.01 and takes its value range from
 * the model. Extra buttons come from ElrivioEditorButtonHelper, and EditorRefreshHelper refreshes
 * the control from the object space and application given in Setup. Both helpers are created per
 * editor and disposed with it, and text is selected on entry in the standalone control and in the
 * repository item.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors;

[PropertyEditor(typeof(float), "ELRIVIO PercentPropertyEditor", false)]
public class PercentPropertyEditor : FloatPropertyEditor, IComplexViewItem
{
	protected ElrivioEditorButtonHelper EditorButtonHelper { get; } = new ElrivioEditorButtonHelper();
    protected EditorRefreshHelper EditorRefreshHelper { get; } = new EditorRefreshHelper();

    private IElrivioObjectSpace _objectSpace;
    private BaseWinApplication _application;

    public PercentPropertyEditor(System.Type objectType, IModelMemberViewItem info) : base(objectType, info)
	{
    }

	protected override void SetRepositoryItemReadOnly(RepositoryItem item, bool readOnly)
	{
		base.SetRepositoryItemReadOnly(item, readOnly);
        // The mouse wheel is turned off whenever read-only state is applied, whatever its value,
        // so scrolling over the field cannot change the number.
        if (item is RepositoryItemTextEdit item2)
        {
            item2.AllowMouseWheel = false;
        }
    }

    protected override object CreateControlCore()
    {
        var editControl = (SpinEdit)base.CreateControlCore();
        // Each spin step changes the value by 0.01, so ten up-steps from 0.5 give 0.6.
        editControl.Properties.Increment = 0.01M;
        return editControl;
    }

    protected override void SetupRepositoryItem(RepositoryItem item)
    {
        base.SetupRepositoryItem(item);
		if (item is RepositoryItemSpinEdit item2)
		{
            // Limits come from the model member through UpdateValueRange before the helper adds
            // its buttons.
            item2.UpdateValueRange(Model);
            EditorButtonHelper.SetupRepositoryButtonEdit(item2, null);
        }
    }

    protected override void Dispose(bool disposing)
    {
        EditorButtonHelper.ExecuteDispose();
        // Both helpers are disposed before the base editor, so they release what they set up while
        // the control still exists.
        EditorRefreshHelper.ExecuteDispose();
        base.Dispose(disposing);
    }

    protected override void OnControlCreated()
    {
        base.OnControlCreated();
        Control.RegisterSelectTextOnEnter();
        EditorRefreshHelper.OnControlCreated(Control, Model);
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
        var item = base.CreateRepositoryItem();
        if (item is RepositoryItemTextEdit repositoryItemTextEdit)
        {
            // Select-on-enter goes on the repository item as well as on the control, so in-place
            // editors get it too, not only the standalone control.
            repositoryItemTextEdit.RegisterSelectTextOnEnter();
        }

        return item;
    }

    public void Setup(IObjectSpace objectSpace, XafApplication application)
    {
        this._objectSpace = objectSpace.ToElrivioObjectSpace();
        this._application = application.ToElrivioXafWinApplication();

        // EditorRefreshHelper gets the converted object space and application here; it has them
        // only after Setup runs.
        EditorRefreshHelper.Setup(_objectSpace, _application);
    }
}
