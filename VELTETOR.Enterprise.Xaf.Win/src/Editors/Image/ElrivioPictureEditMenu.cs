/*
 * Builds the popup menu of a picture editor and carries out the actions behind its items, each
 * working on the owner editor's current SvgImage, Image or EditValue. Loading, copying and
 * clearing go through the owner's command provider. Pasting uses the provider for clipboard images
 * but sets EditValue directly for a dropped file. Opening writes a temporary file and hands it to
 * the shell, and previewing shows a read-only copy of the editor in a modal form. Load and Save
 * narrow the file dialog's filter list with ExcludeSvgFilter or ExcludeRasterFilters, which
 * rewrite the filter string and the selected index together.
 */
using DevExpress.Utils.DPI;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout.HitInfo;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Utils.Configuration;
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Image
{
    public class ElrivioPictureEditMenu : DXPopupMenu
    {
        public DXMenuItem OpenItem { get; }
        public DXMenuItem EditItem { get; }
        public DXMenuItem DeleteItem { get; }
        public DXMenuItem CopyItem { get; }
        public DXMenuItem PasteItem { get; }
        public DXMenuItem SaveItem { get; }
        public DXMenuItem PreviewItem { get; }
        public ElrivioPictureEdit OwnerEdit { get; }
        public string OpenButtonImageName => "Editor_PictureEdit_Open";
        public string EditButtonImageName => "Editor_PictureEdit_Edit";
        public string DeleteButtonImageName => "Editor_PictureEdit_Delete";
        public string CopyButtonImageName => "Editor_PictureEdit_Copy";
        public string PasteButtonImageName => "Editor_PictureEdit_Paste";
        public string SaveButtonImageName => "Editor_PictureEdit_Save";
        public string PreviewButtonImageName => "Editor_PictureEdit_Preview";
        public string OpenButtonCaption => LocalizationResource.Open;
        public string EditButtonCaption => LocalizationResource.Load;
        public string DeleteButtonCaption => LocalizationResource.Clear;
        public string CopyButtonCaption => LocalizationResource.Copy;
        public string PasteItemButtonCaption => LocalizationResource.Paste;
        public string SaveButtonCaption => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_DMSSession_WinClientDMSSession_DefaultProcessDocument_UnableToOpenFilePositiveAnswer;
        public string PreviewButtonCaption => LocalizationResource.Preview;
        /// <summary>
        /// Items are created in one order but added as Edit, Delete, Preview, Open, Copy, Paste,
        /// Save. BeginGroup on Preview, Copy and Save starts a group at each, which gives four
        /// groups: Edit/Delete, Preview/Open, Copy/Paste and Save.
        /// </summary>
        public ElrivioPictureEditMenu(ElrivioPictureEdit ownerEdit) : base(ownerEdit, (ScaleHelper)null)
        {
            OwnerEdit = ownerEdit;
            PreviewItem = new DXMenuItem();
            PreviewItem.ImageOptions.AssignSmallImage(PreviewButtonImageName);
            PreviewItem.BeginGroup = true;
            PreviewItem.Caption = PreviewButtonCaption;
            OpenItem = new DXMenuItem();
            OpenItem.ImageOptions.AssignSmallImage(OpenButtonImageName);
            OpenItem.Caption = OpenButtonCaption;
            EditItem = new DXMenuItem();
            EditItem.ImageOptions.AssignSmallImage(EditButtonImageName);
            EditItem.Caption = EditButtonCaption;
            DeleteItem = new DXMenuItem();
            DeleteItem.ImageOptions.AssignSmallImage(DeleteButtonImageName);
            DeleteItem.Caption = DeleteButtonCaption;
            CopyItem = new DXMenuItem();
            CopyItem.ImageOptions.AssignSmallImage(CopyButtonImageName);
            CopyItem.BeginGroup = true;
            CopyItem.Caption = CopyButtonCaption;
            PasteItem = new DXMenuItem();
            PasteItem.ImageOptions.AssignSmallImage(PasteButtonImageName);
            PasteItem.Caption = PasteItemButtonCaption;
            SaveItem = new DXMenuItem();
            SaveItem.ImageOptions.AssignSmallImage(SaveButtonImageName);
            SaveItem.Caption = SaveButtonCaption;
            SaveItem.BeginGroup = true;
            Items.Add(EditItem);
            Items.Add(DeleteItem);
            Items.Add(PreviewItem);
            Items.Add(OpenItem);
            Items.Add(CopyItem);
            Items.Add(PasteItem);
            Items.Add(SaveItem);
        }
        /// <summary>
        /// Does nothing when the owner holds no image, and the SVG wins when both are set. A raster
        /// image is always written as JPEG, whatever its source format, into a tmp-N file under the
        /// AppCache folder of local app data, in a subfolder named after the editor; the shell then
        /// opens it with the associated program.
        /// </summary>
        public void Open()
        {
            if ((OwnerEdit.SvgImage != null || OwnerEdit.Image != null))
            {
                string path = System.IO.Path.Combine(AppConfigManager.GetLocalAppDataPath(), "AppCache", ElrivioRepositoryItemPictureEdit.EditorName);
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                if (OwnerEdit.SvgImage != null)
                {
                    string finalPath = GetTmpImageName(path, "svg");
                    using (System.IO.FileStream stream = new System.IO.FileStream(finalPath, System.IO.FileMode.Create))
                    {
                        SvgSerializer.SaveSvgImageToXML(stream, OwnerEdit.SvgImage);
                        VELTETOR.Utils.ProcessUtils.StartWithShell(finalPath);
                    }
                }
                else
                {
                    if (OwnerEdit.Image != null)
                    {
                        string finalPath = GetTmpImageName(path, "jpeg");
                        using (System.IO.FileStream stream = new System.IO.FileStream(finalPath, System.IO.FileMode.Create))
                        {
                            OwnerEdit.Image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            VELTETOR.Utils.ProcessUtils.StartWithShell(finalPath);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shows a modal, read-only copy of the editor, 900 by 900 scaled for DPI and centered on
        /// the owner's form, bound to the same EditValue so it shows the same image. The owner's
        /// top-level form is expected to be an XtraForm, because its look-and-feel and icon options
        /// are copied onto the preview.
        /// </summary>
        public void Preview()
        {
            DevExpress.XtraEditors.XtraForm parentform = OwnerEdit.FindTopLevelForm() as DevExpress.XtraEditors.XtraForm;
            var form = new XtraForm();
            form.LookAndFeel.Assign(parentform.LookAndFeel);
            form.IconOptions.ShowIcon = false;
            form.IconOptions.Assign(parentform.IconOptions);
            form.Size = ScaleDPI.ScaleSize(new System.Drawing.Size(900, 900));
            form.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            form.MinimizeBox = false;
            form.Text = LocalizationResource.ImagePreview;
            ElrivioPictureEdit picture = new ElrivioPictureEdit();
            picture.LookAndFeel.Assign(parentform.LookAndFeel);
            picture.Properties.LookAndFeel.Assign(parentform.LookAndFeel);
            picture.Dock = System.Windows.Forms.DockStyle.Fill;
            picture.Size = ScaleDPI.ScaleSize(new System.Drawing.Size(900, 900));
            picture.ReadOnly = true;
            picture.InPreviewMode = true;
            picture.EditValue = OwnerEdit.EditValue;
            form.Controls.Add(picture);
            form.ShowDialog(parentform);
        }
        /// <summary>
        /// Returns the first of tmp-1 to tmp-100 with the given extension that either does not
        /// exist or can be deleted, so earlier temp files are reused instead of piling up. A file
        /// that cannot be deleted, for example one a viewer still holds open, is skipped: if
        /// tmp-1.svg is locked, tmp-2.svg is tried next. When all 100 names fail,
        /// InvalidOperationException is thrown.
        /// </summary>
        string GetTmpImageName(string directory, string extension)
        {
            const int maxAttempts = 100;
            int attempt = 1;
            do
            {
                string candidate = System.IO.Path.Combine(directory, $"tmp-{attempt}.{extension}");
                if (!System.IO.File.Exists(candidate))
                {
                    return candidate;
                }
                try
                {
                    System.IO.File.Delete(candidate);
                    return candidate;
                }
                catch { }
                attempt++;
            }
            while (attempt <= maxAttempts);
            throw new InvalidOperationException("Could not find free temporary image path!");
        }
        /// <summary>
        /// Lets the user pick a file, pastes it into the owner through the command provider and
        /// then raises the owner's image-changed event. Any failure while reading or pasting shows
        /// the localized open-file error and clears the provider's ImageLocation, and the event is
        /// not raised.
        /// </summary>
        public void LoadImage()
        {
            ElrivioRepositoryItemPictureEdit item = OwnerEdit.Properties;
            var cp = OwnerEdit.GetCommandProvider();
            using (var dlg = new DevExpress.XtraEditors.XtraOpenFileDialog())
            {
                string filter = item.OpenFileDialogFilter;
                string filterString = string.IsNullOrEmpty(filter) ? Localizer.Active.GetLocalizedString(StringId.PictureEditOpenFileFilter) : filter;
                int filterIndex = dlg.FilterIndex;
                if (OwnerEdit.ImageMode == VELTETOR.Enterprise.BusinessModelling.Attributes.ImageMode.Svg)
                {
                    ExcludeRasterFilters(ref filterString, ref filterIndex);
                }
                else if (OwnerEdit.ImageMode == VELTETOR.Enterprise.BusinessModelling.Attributes.ImageMode.Raster)
                {
                    ExcludeSvgFilter(ref filterString, ref filterIndex);
                }
                else
                {
                    // In any other mode the list is kept whole and the index is half the item
                    // count minus one: a filter of eight items (four pairs) selects index 3, the
                    // third entry, since FilterIndex counts from 1.
                    filterIndex = filterString.Split('|').Length / 2 - 1;
                }

                dlg.Filter = filterString;
                dlg.FilterIndex = filterIndex;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // SVG or raster is chosen by the extension alone, compared in lower case,
                        // so a file ending in .SVG loads as SVG.
                        if (System.IO.Path.GetExtension(dlg.FileName).ToLowerInvariant() == ".svg")
                        {
                            SvgImage image = SvgImage.FromFile(dlg.FileName);
                            cp.PasteSvgImageCore(image, dlg.FileName);
                        }
                        else
                        {
                            System.Drawing.Image vectorImage = LoadDrawingImage(dlg.FileName);
                            cp.PasteImageCore(vectorImage, dlg.FileName);
                        }
                        OwnerEdit.InvokeElrivioImageChangedEvent();
                    }
                    catch
                    {
                        XtraMessageBox.Show(OwnerEdit.LookAndFeel, Localizer.Active.GetLocalizedString(StringId.PictureEditOpenFileError), Localizer.Active.GetLocalizedString(StringId.PictureEditOpenFileErrorCaption), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        if (cp != null)
                            cp.ImageLocation = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the file does not exist. The bytes are copied into a memory stream so
        /// the file itself is not held open. GDI+ needs the stream of an Image.FromStream image to
        /// stay open for the image's whole life, so the stream is disposed here only when
        /// FromStream throws.
        /// </summary>
        private System.Drawing.Image LoadDrawingImage(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                return null;
            }
            System.IO.MemoryStream stream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(path));
            bool streamDisposed = false;
            try
            {
                System.Drawing.Image image = System.Drawing.Image.FromStream(stream);
                streamDisposed = true;

                return image;
            }
            finally
            {
                if (!streamDisposed)
                {
                    stream.Dispose();
                }
            }
        }
        /// <summary>
        /// Does nothing without an image. The filter comes from the item, or from the localized
        /// default with index 3 when unset (-1). It is cut down to SVG entries when an SVG image is
        /// present and to non-SVG entries otherwise. The format written then follows the extension
        /// of the chosen name, not the selected filter.
        /// </summary>
        public void SaveImage()
        {
            ElrivioRepositoryItemPictureEdit item = OwnerEdit.Properties;
            var cp = OwnerEdit.GetCommandProvider();
            if (OwnerEdit.Image == null && OwnerEdit.SvgImage == null)
            {
                return;
            }
            using (var dlg = new DevExpress.XtraEditors.XtraSaveFileDialog())
            {
                string filter = item.SaveFileDialogFilter;
                if (string.IsNullOrEmpty(filter))
                    filter = Localizer.Active.GetLocalizedString(StringId.PictureEditSaveFileFilter);
                int filterIndex = item.SaveFileDialogFilterIndex;
                if (filterIndex == -1)
                    filterIndex = 3;
                if (OwnerEdit.SvgImage == null)
                {
                    ExcludeSvgFilter(ref filter, ref filterIndex);
                }
                else
                {
                    ExcludeRasterFilters(ref filter, ref filterIndex);
                }

                dlg.Filter = filter;
                dlg.FilterIndex = filterIndex;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        string extension = System.IO.Path.GetExtension(dlg.FileName).ToLowerInvariant();
                        // A .svg name writes only when an SVG image exists, and any other name
                        // only when a raster image exists; typing a.svg while only a raster image
                        // is held returns without writing or a message.
                        if (extension == ".svg")
                        {
                            if (OwnerEdit.SvgImage != null)
                            {
                                using (System.IO.FileStream stream = new System.IO.FileStream(dlg.FileName, System.IO.FileMode.Create))
                                {
                                    SvgSerializer.SaveSvgImageToXML(stream, OwnerEdit.SvgImage);
                                }
                            }
                        }
                        else
                        {
                            if (OwnerEdit.Image != null)
                            {
                                // Only .bmp, .gif, .png and .ico change the format; every other
                                // extension, including .jpg, .tif or none, is saved as JPEG.
                                ImageFormat targetFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
                                switch (extension)
                                {
                                    case ".bmp":
                                        targetFormat = System.Drawing.Imaging.ImageFormat.Bmp;
                                        break;
                                    case ".gif":
                                        targetFormat = System.Drawing.Imaging.ImageFormat.Gif;
                                        break;
                                    case ".png":
                                        targetFormat = System.Drawing.Imaging.ImageFormat.Png;
                                        break;
                                    case ".ico":
                                        targetFormat = System.Drawing.Imaging.ImageFormat.Icon;
                                        break;
                                }
                                using (System.IO.FileStream stream = new System.IO.FileStream(dlg.FileName, System.IO.FileMode.Create))
                                {
                                    OwnerEdit.Image.Save(stream, targetFormat);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        XtraMessageBox.Show(ex.Message, ex.Source, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Walks the filter as display/pattern pairs, with the pattern at odd position i. A pattern
        /// containing ;*.svg keeps its other extensions, with ;*.svg removed and ,*.svg removed
        /// from its display text; any other pattern with *.svg or *.* is dropped. filterIndex
        /// becomes the i of the last kept pattern that had ;*.svg or names *.jpeg or *.jpg.
        /// Example: All|*.jpg;*.png;*.svg|JPEG|*.jpg|SVG|*.svg|All files|*.* becomes
        /// All|*.jpg;*.png|JPEG|*.jpg with filterIndex 3.
        /// </summary>
        private void ExcludeSvgFilter(ref string filterString, ref int filterIndex)
        {
            string[] items = filterString.Split('|');
            string filter = string.Empty;
            for (int i = 1; i < items.Length; i = i + 2)
            {
                string currentItem = items[i];
                string currentDisplayItem = items[i - 1];
                if (currentItem.Contains(";*.svg"))
                {
                    currentItem = currentItem.Replace(";*.svg", string.Empty);
                    filterIndex = i;
                    if (currentDisplayItem.Contains(",*.svg"))
                    {
                        currentDisplayItem = currentDisplayItem.Replace(",*.svg", string.Empty);
                    }
                }
                else
                {
                    if (currentItem.Contains("*.svg") || currentItem.Contains("*.*"))
                        continue;
                }
                if (currentItem.Contains("*.jpeg") || currentItem.Contains("*.jpg"))
                {
                    filterIndex = i;
                }
                if (!string.IsNullOrEmpty(filter))
                {
                    filter = filter + "|";
                }
                filter = (((filter + currentDisplayItem) + "|") + currentItem);
            }
            filterString = filter;
        }

        /// <summary>
        /// Keeps only the pairs whose pattern is exactly *.svg, so a combined pattern such as
        /// *.jpg;*.svg is dropped and the result is empty when no such pair exists. For each
        /// dropped pair k (i = 2k+1), filterIndex drops by one when filterIndex - 1, already
        /// lowered, exceeds k. Example: All|*.jpg;*.svg|JPEG|*.jpg|SVG|*.svg|All files|*.* with
        /// index 3 gives SVG|*.svg and index 2, since the first pair lowers it to 2 and at the
        /// second pair 1 is not above 1.
        /// </summary>
        private void ExcludeRasterFilters(ref string filterString, ref int filterIndex)
        {
            string[] items = filterString.Split('|');
            string filter = string.Empty;
            for (int i = 1; i < items.Length; i = i + 2)
            {
                string currentItem = items[i];
                if (currentItem != "*.svg")
                {
                    if (filterIndex - 1 > i / 2)
                        filterIndex = filterIndex - 1;
                    continue;
                }
                if (!string.IsNullOrEmpty(filter))
                {
                    filter = filter + "|";
                }
                // Add a name item
                filter = filter + items[i - 1] + "|" + currentItem;
            }
            filterString = filter;
        }

        /// <summary>
        /// Image data on the clipboard, raster or SVG, is pasted through the provider. Otherwise
        /// only a file list with exactly one entry is used, and that file is assigned straight to
        /// EditValue.
        /// </summary>
        internal void PasteImage()
        {
            var cp = OwnerEdit.GetCommandProvider();
            if (cp.GetClipBoardImage() != null || cp.GetClipBoardSvgImage() != null)
            {
                cp.Paste();
            }
            else
            {
                if (System.Windows.Forms.Clipboard.ContainsFileDropList())
                {
                    StringCollection list = System.Windows.Forms.Clipboard.GetFileDropList();
                    if (list != null && list.Count == 1)
                    {
                        string fileName = list[0];
                        if (fileName != null)
                        {
                            // The ending is matched in any case, so ".SVG" is loaded as SVG too.
                            if (fileName.EndsWith(".svg", StringComparison.OrdinalIgnoreCase))
                            {
                                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(fileName)))
                                {
                                    OwnerEdit.EditValue = new SvgImage(ms);
                                }
                            }
                            else
                            {
                                // Read from a copy of the file's bytes, so the file is not kept
                                // locked; a file that is no image is not pasted.
                                try
                                {
                                    // If the dropped file no longer exists, LoadDrawingImage
                                    // returns null and the editor is cleared.
                                    OwnerEdit.EditValue = LoadDrawingImage(fileName);
                                }
                                catch (ArgumentException)
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The confirmation alert appears only when the clipboard holds an image in either form
        /// after the copy. It goes through the repository item's Application, so SetUp must have
        /// run on that item.
        /// </summary>
        internal void CopyImage()
        {
            var cp = OwnerEdit.GetCommandProvider();
            cp.Copy();
            if (cp.GetClipBoardSvgImage() != null || cp.GetClipBoardImage() != null)
            {
                var msg = LocalizationResource.ImageWasSuccessfullyCopiedToTheClipboard;
                OwnerEdit.Properties.Application.ShowAlertInfo(msg, "", true, null);
            }
        }

        /// <summary>
        /// Both the raster and the SVG value are cleared, since either may be set, before the
        /// image-changed event is raised.
        /// </summary>
        internal void DeleteImage()
        {
            var cp = OwnerEdit.GetCommandProvider();
            cp.PasteImageCore(null);
            cp.PasteSvgImageCore(null);
            OwnerEdit.InvokeElrivioImageChangedEvent();
        }
    }
}
