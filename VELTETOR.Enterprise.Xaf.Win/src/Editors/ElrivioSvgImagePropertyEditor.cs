namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.Win.Editors;
    using DevExpress.Utils;
    using DevExpress.Utils.Svg;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.Xaf.Win.Editors.Image;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Utils;
    using System;
    using System.Drawing;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Editor pro zobrazování obrázků v Base_#Enterprise systému.
    /// Gets or sets the image mode for the image.
    /// Image mode relates to how the image shold be stored inside data layer. 
    /// This relates to the <see cref="BusinessObjects.Base.ElrivioSysImage"/> and <see cref="BusinessObjects.Base.ElrivioSysImageExt"/>.
    /// </summary>
    [PropertyEditor(typeof(SvgImage), "ELRIVIO SvgImagePropertyEditor", true)]
    public class ElrivioSvgImagePropertyEditor : DXPropertyEditor, IComplexViewItem
    {
        #region fields

        /// <summary>
        /// The application.
        /// </summary>
        public BaseWinApplication Application { get; private set; }

        /// <summary>
        /// The ObjectSpace used by the editor.
        /// </summary>
        public IElrivioObjectSpace ObjectSpace { get; private set; }

        /// <summary>
        /// Image options.
        /// </summary>
        public ElrivioImageEditorAttribute ImageOptionsAttribute { get; }

        /// <summary>
        /// Gets if the current editor is used within detail view.
        /// Otherwise it is the list view.
        /// </summary>
        private bool IsDetailView { get; }

        /// <summary>
        /// <see cref="ElrivioPictureEdit"/>.
        /// </summary>
        public ElrivioPictureEdit PictureEdit { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// ctor
        /// </summary>
        public ElrivioSvgImagePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
        {
            // Decided once per editor from the view model, so the same editor type lays out
            // differently in detail and list views.
            IsDetailView = model.View is IModelDetailView;
            // Falls back to a default attribute when the member has none, so later code never has
            // to check it for null.
            ImageOptionsAttribute = MemberInfo.FindAttribute<ElrivioImageEditorAttribute>() ?? new ElrivioImageEditorAttribute();
        }

        #endregion

        #region methods

        /// <summary>
        /// Setup controler.
        /// </summary>
        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            // Throws unless the application is a BaseWinApplication, so a mismatched host fails
            // here rather than on first use.
            Application = ElrivioArgumentException.ThrowIfNotType<BaseWinApplication>(application, nameof(application));
            ObjectSpace = ElrivioArgumentException.ThrowIfNotType<IElrivioObjectSpace>(objectSpace, nameof(objectSpace));
        }

        /// <summary>
        /// Creates repository item for inplace editing.
        /// </summary>
        protected override RepositoryItem CreateRepositoryItem() // Zbytečně  - ale lze použít pro ListView
        {
            // Used for in-place cells, for example grid columns; the full control is built
            // separately in CreateControlCore.
            ElrivioRepositoryItemPictureEdit repositoryItem = new ElrivioRepositoryItemPictureEdit();
            if (IsDetailView)
                repositoryItem.PictureAlignment = (ContentAlignment)Convert.ToInt32(ImageOptionsAttribute.DetailViewAlignment);
            else
            {
                // Alignment values are converted to int and cast, so the attribute's values must
                // match ContentAlignment numbers.
                repositoryItem.PictureAlignment = (ContentAlignment)Convert.ToInt32(ImageOptionsAttribute.ListViewAlignment);
                // List cells are small, so the picture is squeezed to fit and SVGs are rendered at
                // 16 by 16.
                repositoryItem.SizeMode = PictureSizeMode.Squeeze;
                repositoryItem.SvgImageSize = new Size(16, 16);
            }
            return repositoryItem;
        }

        /// <summary>
        /// Creates the actual control (editor).
        /// </summary>
        protected override object CreateControlCore()
        {
            // Kept in a property so UpdateByAllowEdit can reach it; it stays null until the
            // control is created.
            PictureEdit = new ElrivioPictureEdit();
            // Every image change from the control is written straight back to the property value.
            PictureEdit.ElrivioImageChanged += PictureEdit_ImageChanged;
            // A zero size for both maximum and minimum means no size limit, so the layout decides
            // the size.
            Size size = new Size(0, 0);
            PictureEdit.MaximumSize = size;
            PictureEdit.MinimumSize = size;
            // The storage mode comes from the attribute and is handed to the control.
            PictureEdit.ImageMode = ImageOptionsAttribute.Mode;
            if (IsDetailView)
                PictureEdit.Properties.PictureAlignment = (ContentAlignment)Convert.ToInt32(ImageOptionsAttribute.DetailViewAlignment);
            else
                PictureEdit.Properties.PictureAlignment = (ContentAlignment)Convert.ToInt32(ImageOptionsAttribute.ListViewAlignment);
            // AllowEdit may have been set before the control existed, so the read-only state is
            // applied now.
            UpdateByAllowEdit();
            return PictureEdit;
        }

        /// <summary>
        /// Image is changed.
        /// </summary>
        private void PictureEdit_ImageChanged(object sender, EventArgs e)
        {
            WriteValue();
        }

        /// <summary>
        /// Called when the <see cref="WinPropertyEditor.AllowEdit"/> property value has been changed.
        /// </summary>
        protected override void OnAllowEditChanged()
        {
            base.OnAllowEditChanged();
            // Keeps the control's read-only flag in step whenever AllowEdit changes after
            // creation.
            UpdateByAllowEdit();
        }

        /// <summary>
        /// Updates ui.
        /// </summary>
        private void UpdateByAllowEdit()
        {
            // AllowEdit can change before the control is created; then the call is skipped and
            // done later in CreateControlCore.
            if (PictureEdit != null)
            {
                PictureEdit.ReadOnly = !AllowEdit;
                // Stops the read-only state from painting a grey background behind the picture.
                PictureEdit.Properties.AppearanceReadOnly.BackColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Get new transparent image.
        /// </summary>
        internal static SvgImage GetTransparentImage()
        {
            // Double-checked lazy creation: the outer check avoids the lock once the image exists,
            // and the inner check inside the lock stops two threads from both building it.
            if (_transparentImage == null)
            {
                // Transparent 16x16 SVG
                string transparentSvgContent = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<svg xmlns=""http://www.w3.org/2000/svg""
     width=""16"" height=""16"" viewBox=""0 0 16 16"" version=""1.1"">
  <!-- Nic se nekreslí: žádné pozadí, žádná výplň, žádný obrys -->
  <g fill=""none"" stroke=""none"">
    <!-- Volitelný „prázdný“ path pro kompatibilitu rendererů -->
    <path d=""M0 0""/>
  </g>
</svg>";
                // Create memory stream with SVG content
                lock (_lock)
                {
                    if (_transparentImage == null)
                    {
                        // The stream is disposed right after SvgImage.FromStream has parsed the
                        // content.
                        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(transparentSvgContent)))
                        {
                            // Create SvgImage from stream
                            _transparentImage = SvgImage.FromStream(stream);
                        }
                    }
                }
            }
            // Every caller gets the same shared instance, so callers must not change or dispose
            // it.
            return _transparentImage;
        }

        #endregion
        /// <summary>
        /// Guards only the one-time creation of the shared transparent image.
        /// </summary>
        private static readonly object _lock = new object();

        private static SvgImage? _transparentImage = null;
    }
}
