/*
 * Builds a modal picker that loads SVG images from the application's assembly-resource image
 * sources and shows them in a searchable WinExplorer grid view. The constructor does all the work
 * up front: it adds each image once to four size-specific collections and adds one row per image
 * to a binding list. It then binds the grid and applies the view style held in ViewStyle. Focus
 * changes update SelectedObject and the OK button's enabled state, and OK or a double-click sets
 * IsSaved and closes the form. Callers read IsSaved first and SelectedObject after that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.WinExplorer;
using DevExpress.XtraGrid.Views.WinExplorer.ViewInfo;
using DevExpress.XtraLayout;
using Microsoft.Win32;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Image.Controls
{
    public partial class SelectImageForm : XtraForm
    {
        /// <summary>
        /// Each row's ImageIndex points at the same position in all four SVG collections, so every
        /// view style can read the one index column.
        /// </summary>
        private BindingList<ImageSelectionObject> DataSource { get; set; }
        /// <summary>
        /// Icons in these four collections render at 32, 64, 128 and 256 pixels, taken from
        /// ImageSizeDictionary.
        /// </summary>
        private SvgImageCollection SmallImageCollection { get; set; }
        private SvgImageCollection MediumImageCollection { get; set; }
        private SvgImageCollection LargeImageCollection { get; set; }
        private SvgImageCollection ExtraLargeImageCollection { get; set; }
        /// <summary>
        /// Holds the localized combo text, not an enum value, and SetStyle compares it against the
        /// LocalizationResource strings.
        /// </summary>
        private string ViewStyle { get; set; }

        /// <summary>
        /// Edge length in pixels per size. For example, Medium maps to 64, so medium icons render
        /// at 64x64.
        /// </summary>
        private Dictionary<DesignerImageSizeType, int> ImageSizeDictionary { get; }

        /// <summary>
        /// This is also set whenever focus moves to an image row. After Cancel it can still hold an
        /// object, so callers should check IsSaved first.
        /// </summary>
        public ImageSelectionObject SelectedObject { get; private set; } = null;
        /// <summary>
        /// Only OK with a single valid selection, or a double-click on an item, sets this to true.
        /// Cancel and closing the window leave it false.
        /// </summary>
        public bool IsSaved { get; private set; } = false;
        


        /// <summary>
        /// Image discovery runs synchronously in this constructor, so opening the form takes longer
        /// the more resource images the sources list.
        /// </summary>
        public SelectImageForm()
        {
            // This must run first because everything below uses gridControl1, winExplorerView1,
            // ViewStyleEdit and the buttons, which it creates.
            InitializeComponent();

            // A controller assigned in the designer is reused. Otherwise a new one is attached so
            // the grid can show item tooltips.
            var toolTipController = this.gridControl1.ToolTipController ??= new ToolTipController();
            toolTipController.ShowBeak = true;
            toolTipController.Rounded = true;
            toolTipController.CloseOnClick = DefaultBoolean.True;
            toolTipController.AllowHtmlText = true;
            // The delays are in milliseconds: the tip appears after 200 ms, reappears after 100 ms
            // and stays up to 20 s.
            toolTipController.InitialDelay = 200;
            toolTipController.ReshowDelay = 100;
            toolTipController.AutoPopDelay = 20000;
            // The SuperTip type matches the SuperToolTip that
            // TooltipController_GetActiveObjectInfo builds for each item.
            toolTipController.ToolTipType = ToolTipType.SuperTip;
            toolTipController.RoundRadius = 0;
            toolTipController.Active = true;

            // Without this handler the tooltip controller has no content to show for grid items.
            toolTipController.GetActiveObjectInfo += this.TooltipController_GetActiveObjectInfo;
            

            // The layout item for this label is listed in HiddenItems, so the text is not visible
            // until that item is restored.
            this.hyperlinkLabelControl1.Text = "https://fontawesome.com/v6/search?o=r&s=light";
            // Only Cancel is relabelled here, and OK keeps the text set in InitializeComponent.
            this.CancelButton.Text = LocalizationResource.Cancel;
            this.IconOptions.AssignSmallImage("Form_ImageSelector");

            // Each size doubles the previous one: 32, 64, 128, 256.
            ImageSizeDictionary = new Dictionary<DesignerImageSizeType, int>
                { { DesignerImageSizeType.Small, 32 }, { DesignerImageSizeType.Medium, 64 }, { DesignerImageSizeType.Large, 128 }, { DesignerImageSizeType.ExtraLarge, 256 }, };

            // Hiding the text editor turns the combo into a pick-only list, so ViewStyle can only
            // take one of the five items added below.
            this.ViewStyleEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;

            this.ViewStyleEdit.Properties.Items.Add(LocalizationResource.Small);
            this.ViewStyleEdit.Properties.Items.Add(LocalizationResource.Medium);
            this.ViewStyleEdit.Properties.Items.Add(LocalizationResource.Large);
            this.ViewStyleEdit.Properties.Items.Add(LocalizationResource.ExtraLarge);
            this.ViewStyleEdit.Properties.Items.Add(LocalizationResource.Tiles);

            // Medium is the fallback when no style has been chosen yet.
            if (String.IsNullOrWhiteSpace(this.ViewStyle))
            {
                this.ViewStyle = LocalizationResource.Medium;
            }

            this.ViewStyleEdit.SelectedValueChanged += this.ViewStyleEdit_SelectedValueChanged;
            // Shows the current style in the combo, and SetStyle applies the matching grid style
            // later in the constructor.
            this.ViewStyleEdit.SelectedItem = this.ViewStyle;


            if (this.SmallImageCollection == null)
            {
                int smallSize = this.ImageSizeDictionary[DesignerImageSizeType.Small];
                int mediumSize = this.ImageSizeDictionary[DesignerImageSizeType.Medium];
                int largeSize = this.ImageSizeDictionary[DesignerImageSizeType.Large];
                int extraLargeSize = this.ImageSizeDictionary[DesignerImageSizeType.ExtraLarge];


                this.DataSource = new BindingList<ImageSelectionObject>();

                this.SmallImageCollection = new SvgImageCollection();
                this.MediumImageCollection = new SvgImageCollection();
                this.LargeImageCollection = new SvgImageCollection();
                this.ExtraLargeImageCollection = new SvgImageCollection();

                this.SmallImageCollection.ImageSize = new Size(smallSize, smallSize);
                this.MediumImageCollection.ImageSize = new Size(mediumSize, mediumSize);
                this.LargeImageCollection.ImageSize = new Size(largeSize, largeSize);
                this.ExtraLargeImageCollection.ImageSize = new Size(extraLargeSize, extraLargeSize);

                // Names are deduplicated across all assemblies, so the first source that lists a
                // name wins. A name that was seen but yielded no image still blocks later sources
                // with the same name.
                var knownImageSet = new HashSet<string>(capacity: 100);

                // Only assembly-resource sources are scanned, and any other kind of image source
                // registered with the loader is ignored.
                foreach (var imageSource in ImageLoader.Instance.ImageSources.OfType<AssemblyResourceImageSource>())
                {
                    // Sources with a blank assembly name are skipped, and so are DevExpress
                    // assemblies, matched case-insensitively on the "DevExpress." prefix.
                    if (string.IsNullOrWhiteSpace(imageSource.AssemblyName) || imageSource.AssemblyName.StartsWith("DevExpress.", StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    string[] imageNames = null;
                    try
                    {
                        // ToArray forces the whole enumeration inside the try, so an error raised
                        // while names are produced lazily is also caught. The source then
                        // contributes no images.
                        imageNames = imageSource.GetImageNames().ToArray();
                    }
                    catch { }

                    // When listing failed, imageNames is still null here, and the empty array
                    // makes the loop below a no-op for this source.
                    if (imageNames == null) imageNames = [];

                    foreach (var imageName in imageNames)
                    {
                        // HashSet.Add returns false for a name already present. The default
                        // comparer is case-sensitive, so names that differ only in letter case
                        // count as separate images.
                        if (!knownImageSet.Add(imageName))
                            continue;

                        var so = new BusinessModelling.UI.KnownImage(imageName, SvgImageColor.Default);
                        var image = so.CreateSvgImage();
                        if (image == null)
                            continue;

                        // The same image goes into all four collections in the same order, which
                        // keeps their indexes aligned.
                        this.SmallImageCollection.Add(image);
                        this.MediumImageCollection.Add(image);
                        this.LargeImageCollection.Add(image);
                        this.ExtraLargeImageCollection.Add(image);

                        // ImageIndex is the position just added. For example, the third image
                        // stored gets Count 3 minus 1, so index 2, which is valid in every
                        // collection.
                        var selectionObject = new ImageSelectionObject
                        {
                            ImageName = imageName,
                            Image = image,
                            ImageIndex = this.SmallImageCollection.Count - 1
                        };
                        this.DataSource.Add(selectionObject);
                    }
                }
            }
            // This is bound after loading, so the grid sees the complete list at once.
            this.gridControl1.DataSource = this.DataSource;
            
            // The designer maps ImageIndexColumn to all four size slots in ColumnSet, and the view
            // picks the collection that matches its current style.
            this.winExplorerView1.ExtraLargeImages = this.ExtraLargeImageCollection;
            this.winExplorerView1.LargeImages = this.LargeImageCollection;
            this.winExplorerView1.MediumImages = this.MediumImageCollection;
            this.winExplorerView1.SmallImages = this.SmallImageCollection;


            // With editing off, clicking an item focuses and selects it instead of opening an
            // in-place editor.
            this.winExplorerView1.OptionsBehavior.Editable = false;
            this.winExplorerView1.ItemDoubleClick += this.WinExplorerView1_ItemDoubleClick;

            // Applies the starting style, Medium unless ViewStyle was already set, to match the
            // combo selection made above.
            this.SetStyle();

            // This handler is attached last, so focus changes during loading and styling do not
            // reach SetSelection.
            this.winExplorerView1.FocusedRowChanged += this.WinExplorerView1_FocusedRowChanged;
        }

        /// <summary>
        /// The tooltip text is the item's display text, which comes from the ImageName column set
        /// as TextColumn. When the pointer is not over an item, e.Info stays unset and no tip
        /// appears.
        /// </summary>
        void TooltipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Only the grid gets a tip. For any other control e.Info stays unset.
            var control = e.SelectedControl as GridControl;
            if (control != null)
            {
                // The hit info is computed from the mouse position inside the grid. The as cast
                // gives null when MainView is not a WinExplorer view, and then no tip is shown.
                var hitInfo = control.MainView.CalcHitInfo(e.ControlMousePosition) as WinExplorerViewHitInfo;
                if ((hitInfo != null) && (hitInfo.ItemInfo != null))
                {
                    var toolTipSetupArgs = new SuperToolTipSetupArgs();
                    toolTipSetupArgs.Contents.Text = hitInfo.ItemInfo.Text;

                    var toolTip = new SuperToolTip();
                    toolTip.Setup(toolTipSetupArgs);

                    e.Info = new ToolTipControlInfo { SuperTip = toolTip };
                }
            }
        }

        /// <summary>
        /// Runs when an item is double-clicked, and it takes the same exit path as a valid OK: it
        /// sets SelectedObject and IsSaved, then closes.
        /// </summary>
        private void WinExplorerView1_ItemDoubleClick(object sender, WinExplorerViewItemDoubleClickEventArgs e)
        {
            // Negative row handles are not data rows and are ignored.
            if (e.ItemInfo?.Row?.RowHandle >= 0)
            {
                // Double-click accepts the item directly and closes without the OK button's
                // single-selection check.
                if (this.winExplorerView1.GetRow(e.ItemInfo.Row.RowHandle) is ImageSelectionObject imageAssignation)
                {
                    this.SelectedObject = imageAssignation;
                    this.IsSaved = true;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Only the localized names the combo lists (Small, Medium, Large, ExtraLarge and Tiles)
        /// are matched. Any other value leaves the current style unchanged.
        /// </summary>
        private void SetStyle()
        {
            // The comparison is plain string equality against the same LocalizationResource values
            // the combo was filled with. Items and checks must keep using the same resource
            // strings, or no branch matches.
            if (this.ViewStyle == LocalizationResource.Small)
            {
                this.winExplorerView1.OptionsView.Style = WinExplorerViewStyle.Small;
                return;
            }

            if (this.ViewStyle == LocalizationResource.Medium)
            {
                this.winExplorerView1.OptionsView.Style = WinExplorerViewStyle.Medium;
                return;
            }

            if (this.ViewStyle == LocalizationResource.Large)
            {
                this.winExplorerView1.OptionsView.Style = WinExplorerViewStyle.Large;
                return;
            }

            if (this.ViewStyle == LocalizationResource.ExtraLarge)
            {
                this.winExplorerView1.OptionsView.Style = WinExplorerViewStyle.ExtraLarge;
                return;
            }

            if (this.ViewStyle == LocalizationResource.Tiles)
            {
                this.winExplorerView1.OptionsView.Style = WinExplorerViewStyle.Tiles;
                return;
            }
        }

        /// <summary>
        /// Runs when the combo value changes. It switches the grid's style and keeps the user's
        /// focused item.
        /// </summary>
        private void ViewStyleEdit_SelectedValueChanged(object sender, EventArgs e)
        {
            // The focused row is remembered so the user's item stays focused after the style
            // switch.
            var focusedRowHandle = this.winExplorerView1.FocusedRowHandle;

            // BeginUpdate and EndUpdate group the focus and style changes, so the view repaints
            // once.
            this.winExplorerView1.BeginUpdate();

            this.winExplorerView1.FocusedRowHandle = 1;

            // The combo's text becomes the new ViewStyle, and SetStyle reads it on the next line.
            this.ViewStyle = this.ViewStyleEdit.SelectedItem.ToString();

            this.SetStyle();

            this.winExplorerView1.EndUpdate();

            // Focus is restored after EndUpdate, once the new style is in place.
            this.winExplorerView1.FocusedRowHandle = focusedRowHandle;
        }

        /// <summary>
        /// Keeps SelectedObject and the OK button in step with the item the user focuses.
        /// </summary>
        private void WinExplorerView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // A negative handle leaves the previous selection and OK state untouched.
            if (e.FocusedRowHandle >= 0)
            {
                var data = this.winExplorerView1.GetRow(e.FocusedRowHandle);

                // The as cast yields null for a row that is not an ImageSelectionObject, and
                // SetSelection then disables OK.
                this.SetSelection(data as ImageSelectionObject);
            }
        }
        /// <summary>
        /// SelectedObject and OkButton.Enabled always change together here, so OK is enabled
        /// exactly when SelectedObject is non-null.
        /// </summary>
        private void SetSelection(ImageSelectionObject assignation)
        {
            this.SelectedObject = assignation;
            // OK is enabled only while the focused row is an image.
            this.OkButton.Enabled = this.SelectedObject != null;
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // IsSaved stays false, so callers that check it first treat the dialog as dismissed
            // without a choice.
            this.Close();
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // This checks the grid's selected rows rather than SelectedObject, so exactly one
            // selected row is required. Zero or several rows show a warning and keep the form
            // open.
            int[] selection = this.winExplorerView1.GetSelectedRows();

            // A null array is treated the same as zero rows or several rows.
            if (selection == null || selection.Length != 1)
            {
                string message = "One image must be selected!";

                XtraMessageBox.Show(this, message, "Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return;
            }

            // selection[0] is a row handle, and GetRow turns it into the bound list item. The
            // handle follows the grid's current filtered and sorted order, not the list position.
            var image = this.winExplorerView1.GetRow(selection[0]) as ImageSelectionObject;

            if (image == null)
            {
                string message = "Selected object must be image!";

                XtraMessageBox.Show(this, message, "Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return;
            }

            // SelectedObject is set again from the selected row, which can differ from the focused
            // row that SetSelection last stored.
            this.SelectedObject = image;
            this.IsSaved = true;

            this.Close();
        }




        #region Windows Form Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here, and only when disposing is true.
            // Controls added to the form are disposed by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraEditors.SimpleButton OkButton;
        private DevExpress.XtraEditors.SimpleButton CancelButton;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private LayoutControlItem layoutControlItem2;
        private LayoutControlItem layoutControlItem3;
        private EmptySpaceItem emptySpaceItem1;
        /// <summary>
        /// SearchEdit's Client is gridControl1, so text typed here filters the grid's rows by the
        /// search control's own matching rules.
        /// </summary>
        private SearchControl SearchEdit;
        private DevExpress.XtraGrid.Views.WinExplorer.WinExplorerView winExplorerView1;
        private DevExpress.XtraGrid.Columns.GridColumn ImageColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ImageName;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn ImageIndexColumn;
        private LayoutControlItem layoutControlItem1;
        private LayoutControlItem layoutControlItem4;
        private ComboBoxEdit ViewStyleEdit;
        private LayoutControlItem layoutControlItem5;
        private SimpleSeparator simpleSeparator1;
        private HyperlinkLabelControl hyperlinkLabelControl1;
        private LayoutControlItem layoutControlItem6;
        private EmptySpaceItem emptySpaceItem2;

        /// <summary>
        /// Creates the controls and layout and wires the OK and Cancel click handlers. It also sets
        /// up the WinExplorer ColumnSet: ImageName is the item text, and ImageIndexColumn is the
        /// image index for every size. The constructor depends on this mapping when it fills
        /// ImageIndex.
        /// </summary>
        private void InitializeComponent()
        {
            layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            hyperlinkLabelControl1 = new DevExpress.XtraEditors.HyperlinkLabelControl();
            ViewStyleEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            SearchEdit = new DevExpress.XtraEditors.SearchControl();
            gridControl1 = new DevExpress.XtraGrid.GridControl();
            winExplorerView1 = new DevExpress.XtraGrid.Views.WinExplorer.WinExplorerView();
            ImageColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            ImageName = new DevExpress.XtraGrid.Columns.GridColumn();
            ImageIndexColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            OkButton = new DevExpress.XtraEditors.SimpleButton();
            CancelButton = new DevExpress.XtraEditors.SimpleButton();
            Root = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            simpleSeparator1 = new DevExpress.XtraLayout.SimpleSeparator();
            layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)layoutControl1).BeginInit();
            layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ViewStyleEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)SearchEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)winExplorerView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemPictureEdit1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem4).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem5).BeginInit();
            ((System.ComponentModel.ISupportInitialize)simpleSeparator1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem6).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).BeginInit();
            SuspendLayout();
            // 
            // layoutControl1
            // 
            layoutControl1.AllowCustomization = false;
            layoutControl1.Controls.Add(hyperlinkLabelControl1);
            layoutControl1.Controls.Add(ViewStyleEdit);
            layoutControl1.Controls.Add(SearchEdit);
            layoutControl1.Controls.Add(OkButton);
            layoutControl1.Controls.Add(CancelButton);
            layoutControl1.Controls.Add(gridControl1);
            layoutControl1.Dock = DockStyle.Fill;
            layoutControl1.HiddenItems.AddRange(new LayoutControlItem[] { layoutControlItem6 });
            layoutControl1.Location = new Point(0, 0);
            layoutControl1.Margin = new Padding(3, 2, 3, 2);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(459, 309, 812, 500);
            layoutControl1.Root = Root;
            layoutControl1.Size = new Size(894, 470);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            // 
            // hyperlinkLabelControl1
            // 
            hyperlinkLabelControl1.Location = new Point(706, 10);
            hyperlinkLabelControl1.Margin = new Padding(3, 2, 3, 2);
            hyperlinkLabelControl1.Name = "hyperlinkLabelControl1";
            hyperlinkLabelControl1.Size = new Size(177, 13);
            hyperlinkLabelControl1.StyleController = layoutControl1;
            hyperlinkLabelControl1.TabIndex = 1;
            hyperlinkLabelControl1.Text = "https://fontawesome.com/v6/search";
            // 
            // ViewStyleEdit
            // 
            ViewStyleEdit.Location = new Point(11, 10);
            ViewStyleEdit.Margin = new Padding(3, 2, 3, 2);
            ViewStyleEdit.Name = "ViewStyleEdit";
            ViewStyleEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            ViewStyleEdit.Size = new Size(173, 20);
            ViewStyleEdit.StyleController = layoutControl1;
            ViewStyleEdit.TabIndex = 0;
            // 
            // SearchEdit
            // 
            SearchEdit.Client = gridControl1;
            SearchEdit.Location = new Point(188, 10);
            SearchEdit.Margin = new Padding(3, 2, 3, 2);
            SearchEdit.Name = "SearchEdit";
            SearchEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete) });
            SearchEdit.Properties.Client = gridControl1;
            SearchEdit.Properties.ShowClearButton = false;
            SearchEdit.Properties.ShowSearchButton = false;
            SearchEdit.Size = new Size(400, 20);
            SearchEdit.StyleController = layoutControl1;
            SearchEdit.TabIndex = 2;
            // 
            // gridControl1
            // 
            gridControl1.EmbeddedNavigator.Margin = new Padding(3, 2, 3, 2);
            gridControl1.Location = new Point(11, 34);
            gridControl1.MainView = winExplorerView1;
            gridControl1.Margin = new Padding(3, 2, 3, 2);
            gridControl1.Name = "gridControl1";
            gridControl1.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemPictureEdit1 });
            gridControl1.Size = new Size(872, 391);
            gridControl1.TabIndex = 3;
            gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { winExplorerView1 });
            // 
            // winExplorerView1
            // 
            winExplorerView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { ImageColumn, ImageName, ImageIndexColumn });
            winExplorerView1.ColumnSet.ExtraLargeImageIndexColumn = ImageIndexColumn;
            winExplorerView1.ColumnSet.LargeImageIndexColumn = ImageIndexColumn;
            winExplorerView1.ColumnSet.MediumImageIndexColumn = ImageIndexColumn;
            winExplorerView1.ColumnSet.SmallImageIndexColumn = ImageIndexColumn;
            winExplorerView1.ColumnSet.TextColumn = ImageName;
            winExplorerView1.GridControl = gridControl1;
            winExplorerView1.Name = "winExplorerView1";
            winExplorerView1.OptionsView.Style = WinExplorerViewStyle.Medium;
            // 
            // ImageColumn
            // 
            ImageColumn.Caption = "gridColumn1";
            ImageColumn.ColumnEdit = repositoryItemPictureEdit1;
            ImageColumn.FieldName = "Image";
            ImageColumn.MinWidth = 21;
            ImageColumn.Name = "ImageColumn";
            ImageColumn.Visible = true;
            ImageColumn.VisibleIndex = 0;
            ImageColumn.Width = 81;
            // 
            // repositoryItemPictureEdit1
            // 
            repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            // 
            // ImageName
            // 
            ImageName.Caption = "gridColumn1";
            ImageName.FieldName = "ImageName";
            ImageName.MinWidth = 21;
            ImageName.Name = "ImageName";
            ImageName.Visible = true;
            ImageName.VisibleIndex = 0;
            ImageName.Width = 81;
            // 
            // ImageIndexColumn
            // 
            ImageIndexColumn.Caption = "gridColumn1";
            ImageIndexColumn.FieldName = "ImageIndex";
            ImageIndexColumn.MinWidth = 21;
            ImageIndexColumn.Name = "ImageIndexColumn";
            ImageIndexColumn.Visible = true;
            ImageIndexColumn.VisibleIndex = 1;
            ImageIndexColumn.Width = 81;
            // 
            // OkButton
            // 
            OkButton.Location = new Point(747, 438);
            OkButton.Margin = new Padding(3, 2, 3, 2);
            OkButton.Name = "OkButton";
            OkButton.Size = new Size(72, 22);
            OkButton.StyleController = layoutControl1;
            OkButton.TabIndex = 4;
            OkButton.Text = "OK";
            OkButton.Click += OkButton_Click;
            // 
            // CancelButton
            // 
            CancelButton.Location = new Point(823, 438);
            CancelButton.Margin = new Padding(3, 2, 3, 2);
            CancelButton.Name = "CancelButton";
            CancelButton.Size = new Size(60, 22);
            CancelButton.StyleController = layoutControl1;
            CancelButton.TabIndex = 5;
            CancelButton.Text = "Cancel";
            CancelButton.Click += CancelButton_Click;
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new BaseLayoutItem[] { layoutControlItem2, layoutControlItem3, emptySpaceItem1, layoutControlItem1, layoutControlItem4, simpleSeparator1, layoutControlItem5, emptySpaceItem2 });
            Root.Name = "Root";
            Root.Size = new Size(894, 470);
            Root.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = CancelButton;
            layoutControlItem2.Location = new Point(812, 428);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new Size(64, 26);
            layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = OkButton;
            layoutControlItem3.Location = new Point(736, 428);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Size = new Size(76, 26);
            layoutControlItem3.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.Location = new Point(0, 428);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new Size(736, 26);
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = gridControl1;
            layoutControlItem1.Location = new Point(0, 24);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new Size(876, 395);
            layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = SearchEdit;
            layoutControlItem4.Location = new Point(177, 0);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.Size = new Size(404, 24);
            layoutControlItem4.Text = "Search: ";
            layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            layoutControlItem5.Control = ViewStyleEdit;
            layoutControlItem5.Location = new Point(0, 0);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.Size = new Size(177, 24);
            layoutControlItem5.Text = "   View Style: ";
            layoutControlItem5.TextVisible = false;
            // 
            // simpleSeparator1
            // 
            simpleSeparator1.Location = new Point(0, 419);
            simpleSeparator1.Name = "simpleSeparator1";
            simpleSeparator1.Size = new Size(876, 9);
            simpleSeparator1.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 4, 4);
            // 
            // layoutControlItem6
            // 
            layoutControlItem6.Control = hyperlinkLabelControl1;
            layoutControlItem6.Location = new Point(620, 0);
            layoutControlItem6.Name = "layoutControlItem6";
            layoutControlItem6.Size = new Size(256, 24);
            layoutControlItem6.Text = "   Web Filter: ";
            layoutControlItem6.TextSize = new Size(69, 13);
            // 
            // emptySpaceItem2
            // 
            emptySpaceItem2.Location = new Point(581, 0);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new Size(295, 24);
            // 
            // SelectImageForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(894, 470);
            Controls.Add(layoutControl1);
            Margin = new Padding(3, 2, 3, 2);
            Name = "SelectImageForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Images";
            ((System.ComponentModel.ISupportInitialize)layoutControl1).EndInit();
            layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)ViewStyleEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)SearchEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)winExplorerView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemPictureEdit1).EndInit();
            ((System.ComponentModel.ISupportInitialize)Root).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem2).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem3).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem4).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem5).EndInit();
            ((System.ComponentModel.ISupportInitialize)simpleSeparator1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem6).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).EndInit();
            ResumeLayout(false);
        }
    }
}
