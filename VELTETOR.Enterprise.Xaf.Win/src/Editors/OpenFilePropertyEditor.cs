/*
 * Edits a string property through a button edit whose click opens a folder browser or an open-file
 * dialog. The OpenFilePropertyEditorParametersAttribute found on the member in the constructor
 * chooses which one and configures it. Setup must run first, because both dialogs are created
 * through the stored XafApplication. The chosen path goes into the control text, which is the
 * bound property. Text left blank after the dialog sets the property to null, and
 * OnControlValueChanged is raised after every dialog, whether confirmed or cancelled.
 */
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UI.Dialogs;

namespace VELTETOR.Enterprise.Xaf.Win.Editors;

[PropertyEditor(typeof(string), "ELRIVIO OpenFilePropertyEditor", false)]
public class OpenFilePropertyEditor : StringPropertyEditor, IComplexViewItem
{
    public XafApplication Application { get; private set; }
    public IObjectSpace ObjectSpce { get; private set; }

    /// <summary>
    /// Null when the member has no such attribute; the editor then shows a file dialog with default
    /// settings.
    /// </summary>
    private OpenFilePropertyEditorParametersAttribute openFilePropertyEditorParametersAttribute;

    public OpenFilePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
    {
        openFilePropertyEditorParametersAttribute = model.ModelMember.MemberInfo.FindAttribute<OpenFilePropertyEditorParametersAttribute>();
    }

    public void Setup(IObjectSpace objectSpace, XafApplication application)
    {
        this.Application = application;
        this.ObjectSpce = objectSpace;
    }

    protected override object CreateControlCore()
    {
        var control = new DevExpress.XtraEditors.ButtonEdit();
        // The handler is on Click of the whole control rather than on a specific button, so
        // clicking anywhere in the edit opens the dialog.
        control.Click += this.button_Click;
        control.Text = "";
        // Binding to Text means every write to Control.Text below becomes the property value.
        base.ControlBindingProperty = "Text";

        return control;
    }

    private void button_Click(object sender, EventArgs e)
    {
        if (openFilePropertyEditorParametersAttribute != null)
        {
            // A folder picker is used only when the attribute exists and sets IsFolderPicker;
            // every other case gets the file dialog.
            if (openFilePropertyEditorParametersAttribute.IsFolderPicker)
            {
                ShowFolderDialog();
            }
            else
            {
                ShowFileDialog();
            }
        }
        else
        {
            ShowFileDialog();
        }
    }

    private void ShowFolderDialog()
    {
        using (var dialog = Application.CreateFolderBrowserDialog())
        {
            if (openFilePropertyEditorParametersAttribute != null)
            {
                dialog.DialogStyle = openFilePropertyEditorParametersAttribute.DialogStyle;
            }

            // ShowFolderDialog is called only when the attribute is present, so this access cannot
            // meet a null attribute.
            if (openFilePropertyEditorParametersAttribute.FolderDialogMessage != null)
            {
                dialog.Description = openFilePropertyEditorParametersAttribute.FolderDialogMessage;
            }

            if (dialog.ShowDialog() == GeneralDialogResult.OK)
            {
                if (openFilePropertyEditorParametersAttribute != null)
                {
                    try
                    {
                        switch (openFilePropertyEditorParametersAttribute.FilePathVariant)
                        {
                            case FilePathVariant.Default:
                                Control.Text = new Uri(dialog.SelectedPath).LocalPath;
                                break;
                            case FilePathVariant.OnlyAbsolutePath:
                                Control.Text = new Uri(dialog.SelectedPath).AbsolutePath;
                                break;
                            case FilePathVariant.CompleteAbsoluteURI:
                                Control.Text = new Uri(dialog.SelectedPath).AbsoluteUri;
                                break;
                            default:
                                Control.Text = dialog.SelectedPath;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        // Uri throws on strings it cannot parse as an absolute URI, such as
                        // relative paths, so the raw selected path is stored instead.
                        Control.Text = dialog.SelectedPath;
                    }
                }
                else
                {
                    Control.Text = dialog.SelectedPath;
                }
            }

            // A cancelled dialog leaves the text as it was. Blank or whitespace text is stored as
            // null rather than as an empty string.
            if (string.IsNullOrWhiteSpace(Control.Text))
            {
                this.PropertyValue = null;
                Control.Text = null;
            }

            OnControlValueChanged();
        }
    }

    private void ShowFileDialog()
    {
        using (var dialog = Application.CreateOpenFileDialog())
        {
            // Only one path that exists can be picked. The attribute, when present, adds the
            // filter and the directory settings.
            dialog.CheckPathExists = true;
            dialog.MultiSelect = false;
            if (openFilePropertyEditorParametersAttribute != null)
            {
                dialog.Filter = openFilePropertyEditorParametersAttribute.Filter;
                dialog.RestoreDirectory = openFilePropertyEditorParametersAttribute.RestoreDirectory;
                dialog.InitialDirectory = openFilePropertyEditorParametersAttribute.InitialDirectory;
            }
            if (dialog.ShowDialog() == GeneralDialogResult.OK)
            {
                // The file name is stored as returned, with no FilePathVariant conversion.
                Control.Text = dialog.FileName;
            }

            if (string.IsNullOrWhiteSpace(Control.Text))
            {
                this.PropertyValue = null;
                Control.Text = null;
            }

            OnControlValueChanged();
        }
    }
}
