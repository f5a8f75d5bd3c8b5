/*
 * Provides a picture editor whose right-click menu, Ctrl+C/Ctrl+V handling and clipboard checks
 * are driven by ElrivioPictureEditMenu and ElrivioPictureEditCommandProvider instead of the base
 * picture menu. OnMouseUp works out which menu items are enabled or visible from ReadOnly,
 * EditValue and InPreviewMode, then shows the menu. ItemClick sends each chosen item to the
 * matching menu method. A UserFriendlyException raised while the value is changing is held back
 * and rethrown once the editor's dialog has closed.
 */
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Image {
[ToolboxItem(true)]
public class ElrivioPictureEdit : PictureEdit {
    /// <summary>
    /// The ImageMode property
    /// </summary>
    public ImageMode ImageMode { get; set; }

    public override string EditorTypeName => nameof(ElrivioPictureEdit);
    /// <summary>
    /// Hides the base Properties with the derived repository item type; the `as` cast yields null
    /// when the repository item is of another type.
    /// </summary>
    public new ElrivioRepositoryItemPictureEdit Properties => base.Properties as ElrivioRepositoryItemPictureEdit;
    public ElrivioPictureEditMenu PopupMenu { get; }

    public bool InPreviewMode { get; set; }

    public ElrivioPictureEdit() {
        // The menu is built once per editor and kept for its lifetime; OnMouseUp only toggles its
        // items before each show.
        PopupMenu = new ElrivioPictureEditMenu(this);
        PopupMenu.ItemClick += ElrivioPopupMenu_ItemClick;
    }

    /// <summary>
    /// The base handling runs first; Ctrl+C copies only when CanCopy allows it, and Ctrl+V pastes
    /// only when CanPaste finds something usable on the clipboard.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e) {
        base.OnKeyDown(e);
        if(e.Control) {
            if(e.KeyCode == Keys.C) {
                if(CanCopy()) {
                    PopupMenu?.CopyImage();
                    return;
                }
            } else if(e.KeyCode == Keys.V) {
                if(CanPaste()) {
                    PopupMenu?.PasteImage();
                }
            }
        }
    }
    /// <summary>
    /// Focus is taken before running the action so the menu command acts on this editor; items that
    /// match none of the seven menu items are ignored.
    /// </summary>
    private void ElrivioPopupMenu_ItemClick(object sender, DXMenuItemEventArgs e) {
        if(!Focused) {
            Focus();
        }
        if(e.Item == PopupMenu.OpenItem) {
            PopupMenu.Open();
        } else if(e.Item == PopupMenu.PreviewItem) {
            PopupMenu.Preview();
        } else if(e.Item == PopupMenu.EditItem) {
            PopupMenu.LoadImage();
        } else if(e.Item == PopupMenu.DeleteItem) {
            PopupMenu.DeleteImage();
        } else if(e.Item == PopupMenu.CopyItem) {
            PopupMenu.CopyImage();
        } else if(e.Item == PopupMenu.PasteItem) {
            PopupMenu.PasteImage();
        } else if(e.Item == PopupMenu.SaveItem) {
            PopupMenu.SaveImage();
        }
    }
    protected override void OnDoubleClick(EventArgs e) {
        //OnDoubleClick will call OnMouseUp recursively leading to StackOverflowException
    }

    /// <summary>
    /// Registers the custom repository item before any instance is created, so the editor name can
    /// be resolved by the DevExpress editor registry.
    /// </summary>
    static ElrivioPictureEdit() {
        ElrivioRepositoryItemPictureEdit.Register();
    }

    public event EventHandler ElrivioImageChanged;
    private UserFriendlyException userFriendlyException;

    /// <summary>
    /// A UserFriendlyException from the base value-changing logic is stored instead of propagating
    /// here; any other exception still propagates.
    /// </summary>
    protected override void OnEditValueChanging(ChangingEventArgs e) {
        try {
            base.OnEditValueChanging(e);
        } catch(UserFriendlyException ex) {
            userFriendlyException = ex;
        }
    }

    /// <summary>
    /// The field is cleared before the throw, so a stored exception is rethrown only once, after
    /// the base dialog-closing work has finished.
    /// </summary>
    protected override void OnDialogClosedCore() {
        base.OnDialogClosedCore();
        if(userFriendlyException != null) {
            var ex = userFriendlyException;
            userFriendlyException = null;
            throw ex;
        }
    }

    /// <summary>
    /// Returning null turns off the base picture menu; OnMouseUp shows PopupMenu in its place.
    /// </summary>
    protected override PictureMenu Menu => null;

    protected override void OnMouseUp(MouseEventArgs e) {
        var dx = DXMouseEventArgs.GetMouseArgs(e);
        // Context buttons, an already handled event, an assigned ContextMenuStrip, a button other
        // than the right one, ShowMenu off or a click outside the edit area all leave the menu
        // hidden.
        if(ContextButtonsHandler.OnMouseUp(e)) return;
        if(dx.Handled || ContextMenuStrip != null || e.Button != MouseButtons.Right || !Properties.ShowMenu) return;
        if(!ViewInfo.CalcHitInfo(e.Location).IsInEdit) return;

        bool canEdit = true;
        bool canSave = true;
        bool canCopy = true;
        bool canPaste = true;
        bool canDelete = true;
        bool openEnabled = true;
        bool previewEnabled = true;
        bool openVisible = true;
        bool copyVisible = true;
        bool pasteVisible = true;
        bool saveVisible = true;
        bool deleteVisible = true;
        bool editVisible = true;
        bool previewVisible = true;

        // The three rules stack. Example: a ReadOnly editor holding an image and not in preview
        // mode keeps Open, Save, Copy and Preview enabled, while Edit, Delete and Paste are
        // disabled.
        if(ReadOnly) {
            canEdit = false;
            canDelete = false;
            canPaste = false;
        }

        if(EditValue == null) {
            openEnabled = false;
            canSave = false;
            canCopy = false;
            canDelete = false;
            previewEnabled = false;
        }
        // Preview mode hides the items that would change the image, and Preview itself, while
        // Open, Copy and Save stay visible.
        if(InPreviewMode) {
            previewEnabled = false;
            previewVisible = false;
            canEdit = false;
            deleteVisible = false;
            editVisible = false;
            canDelete = false;
            canPaste = false;
            pasteVisible = false;
        }

        // Paste is enabled only if the rules above allow it and the clipboard currently holds a
        // usable image or file.
        canPaste = canPaste && CanPaste();

        PopupMenu.OpenItem.Enabled = openEnabled;
        PopupMenu.EditItem.Enabled = canEdit;
        PopupMenu.SaveItem.Enabled = canSave;
        PopupMenu.CopyItem.Enabled = canCopy;
        PopupMenu.PasteItem.Enabled = canPaste;
        PopupMenu.DeleteItem.Enabled = canDelete;
        PopupMenu.PreviewItem.Enabled = previewEnabled;

        PopupMenu.OpenItem.Visible = openVisible;
        PopupMenu.EditItem.Visible = editVisible;
        PopupMenu.SaveItem.Visible = saveVisible;
        PopupMenu.CopyItem.Visible = copyVisible;
        PopupMenu.PasteItem.Visible = pasteVisible;
        PopupMenu.DeleteItem.Visible = deleteVisible;
        PopupMenu.PreviewItem.Visible = previewVisible;

        MenuManagerHelper.ShowMenu(PopupMenu, Properties.LookAndFeel, MenuManager, this, e.Location);
    }

    /// <summary>
    /// Copy needs a value and is refused in preview mode; ReadOnly does not block it.
    /// </summary>
    public bool CanCopy() {
        return !InPreviewMode && EditValue != null;
    }

    /// <summary>
    /// Paste is refused when ReadOnly or in preview mode. Otherwise a bitmap or SVG image on the
    /// clipboard, as reported by the command provider, is enough.
    /// </summary>
    public bool CanPaste() {
        if(!ReadOnly && !InPreviewMode) {
            var commandProvider = GetCommandProvider();
            bool value = commandProvider.GetClipBoardImage() != null ||
                commandProvider.GetClipBoardSvgImage() != null;

            // A single existing file with a .png, .jpg, .jpeg or .svg ending, in any case, also
            // counts.
            if(!value && Clipboard.ContainsFileDropList()) {
                var sc = Clipboard.GetFileDropList();

                // Only a drop list with exactly one entry is considered; with two files copied,
                // CanPaste returns false.
                if(sc != null && sc.Count == 1) {
                    var path = sc[0];

                    if(path != null && System.IO.Path.Exists(path)) {
                        value = path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                            || path.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".svg", StringComparison.OrdinalIgnoreCase);
                    }
                }
            }

            return value;
        }

        return false;
    }

    public ElrivioPictureEditCommandProvider GetCommandProvider() {
        return CommandProvider as ElrivioPictureEditCommandProvider;
    }

    /// <summary>
    /// Swaps in the derived provider so that GetCommandProvider can reach its clipboard accessors.
    /// </summary>
    protected override PictureEditCommandProvider CreateCommandProvider() {
        return new ElrivioPictureEditCommandProvider(this);
    }

    /// <summary>
    /// Lets callers outside the class raise ElrivioImageChanged; nothing is raised when there are
    /// no subscribers.
    /// </summary>
    public void InvokeElrivioImageChangedEvent() {
        ElrivioImageChanged?.Invoke(this, EventArgs.Empty);
    }
}
}
