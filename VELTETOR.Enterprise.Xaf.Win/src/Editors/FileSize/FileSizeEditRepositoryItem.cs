/*
 * A string repository item that registers FileSizeEdit with the DevExpress editor registry under
 * one name and lets a subscriber set up each editor it creates. The static constructor runs
 * Register before the type is first used. CreateEditor relies on that registration for the base to
 * produce a FileSizeEdit, then raises EditorCreated.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.FileSize;

public class FileSizeEditRepositoryItem : DevExpress.ExpressApp.Win.Editors.RepositoryItemStringEdit
{
    #region Fields

    public const string EditorName = "FileSizeEditRepositoryItem";

    #endregion Fields

    #region Constructors

    static FileSizeEditRepositoryItem()
    {
        Register();
    }

    public FileSizeEditRepositoryItem()
    {
    }

    #endregion Constructors

    #region Events

    public event EditorCreatedEventHandler EditorCreated;

    #endregion Events

    #region Properties

    public override string EditorTypeName
    {
        get { return EditorName; }
    }

    public static bool IsRegistered { get; private set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Adds the registration only when the name is not yet present, so repeated calls do not add it
    /// twice; IsRegistered is set to true either way.
    /// </summary>
    public static void Register()
    {
        if (!DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors.Contains(EditorName))
        {
            DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors.Add(new DevExpress.XtraEditors.Registrator.EditorClassInfo(EditorName, typeof(FileSizeEdit),
                typeof(FileSizeEditRepositoryItem),
                typeof(DevExpress.XtraEditors.ViewInfo.TextEditViewInfo), new DevExpress.XtraEditors.Drawing.TextEditPainter(), true,
                DevExpress.XtraEditors.Registrator.EditImageIndexes.TextEdit,
                typeof(DevExpress.Accessibility.TextEditAccessible)));
        }

        IsRegistered = true;
    }

    public override DevExpress.XtraEditors.BaseEdit CreateEditor()
    {
        // The base instance is checked through ThrowIfNotType as FileSizeEdit, and EditorCreated
        // is raised before the editor is returned.
        FileSizeEdit edit = ElrivioInvalidOperationException.ThrowIfNotType<FileSizeEdit>(base.CreateEditor(), "editor");
        EditorCreated?.Invoke(this, edit);
        return edit;
    }

    #endregion Methods

    public delegate void EditorCreatedEventHandler(object sender, FileSizeEdit editor);
}
