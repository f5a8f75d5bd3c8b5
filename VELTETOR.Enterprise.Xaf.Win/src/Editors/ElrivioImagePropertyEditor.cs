namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.Win.Editors;
    using DevExpress.XtraEditors.Repository;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.Xaf.Win.Editors.Image;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Utils;
    using System;

    /// <summary>
    /// Editor for images stored as bytes: the picture editor with its own menu (open, preview, load, copy, paste, save);
    /// every image change is written back to the property. The storage mode comes from <see cref="ElrivioImageEditorAttribute"/>.
    /// </summary>
    public class ElrivioImagePropertyEditor : ImagePropertyEditor, IComplexViewItem
    {
        /// <summary>
        /// The application.
        /// </summary>
        public BaseWinApplication Application { get; private set; }

        /// <summary>
        /// The ObjectSpace used by the editor.
        /// </summary>
        public IElrivioObjectSpace ObjectSpace { get; private set; }

        public ElrivioImagePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
        {
        }

        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            Application = ElrivioArgumentException.ThrowIfNotType<BaseWinApplication>(application, nameof(application));
            ObjectSpace = ElrivioArgumentException.ThrowIfNotType<IElrivioObjectSpace>(objectSpace, nameof(objectSpace));
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            ElrivioRepositoryItemPictureEdit repositoryItem = new ElrivioRepositoryItemPictureEdit();
            repositoryItem.SetUp(ObjectSpace, MemberInfo as ElrivioMemberInfo, Application);
            return repositoryItem;
        }

        protected override object CreateControlCore()
        {
            ElrivioPictureEdit pictureEdit = new ElrivioPictureEdit();
            pictureEdit.Properties?.SetUp(ObjectSpace, MemberInfo as ElrivioMemberInfo, Application);
            pictureEdit.ImageMode = (MemberInfo.FindAttribute<ElrivioImageEditorAttribute>() ?? new ElrivioImageEditorAttribute()).Mode;
            pictureEdit.ReadOnly = !AllowEdit;
            pictureEdit.ElrivioImageChanged += (sender, e) => WriteValue();
            return pictureEdit;
        }

        protected override void OnAllowEditChanged()
        {
            base.OnAllowEditChanged();
            if (Control != null)
            {
                Control.ReadOnly = !AllowEdit;
            }
        }
    }
}
