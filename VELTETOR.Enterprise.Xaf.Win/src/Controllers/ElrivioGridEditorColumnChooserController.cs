/*
 * Puts the Elrivio column-chooser extender in place of the base one for grid list editors.
 */
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.Xaf.Win.Code.Grid;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioGridEditorColumnChooserController : GridEditorColumnChooserController
{
    protected override GridListEditorColumnChooserExtender? CreateColumnChooserExtenderCore()
    {
        GridListEditor listEditor = View.Editor as GridListEditor;

        if ((listEditor is not null) && (listEditor.GridView is not null))
        {
            return new ElrivioGridListEditorColumnChooserExtender(View.Model, listEditor,
                View.ObjectTypeInfo, listEditor.GridView);
        }

        // A view without a GridListEditor or GridView gets no column-chooser extender.
        return null;
    }
}
