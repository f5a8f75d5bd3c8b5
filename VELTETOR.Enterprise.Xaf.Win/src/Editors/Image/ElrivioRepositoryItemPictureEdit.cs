/*
 * Defines the picture editor's repository item and registers it under its editor name, paired with
 * XAF's XafPictureEdit control. Each item also carries an object space, member info and
 * application set through SetUp. Assign copies these from another item of this type, so cloned
 * items keep that context.
 */
using DevExpress.Accessibility;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using VELTETOR.Enterprise.Xaf.Win.Editors.Image.Controls;
using VELTETOR.Enterprise.Xpo;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Image
{
    [System.ComponentModel.Browsable(false)]
    public class ElrivioRepositoryItemPictureEdit : DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit
    {
        /// <summary>
        /// Runs once per app domain, on first use of the type.
        /// </summary>
        static ElrivioRepositoryItemPictureEdit()
        {
            Register();
        }
        public ElrivioRepositoryItemPictureEdit()
        {
            // Images are zoomed to fit and stored as a byte array, and an empty value shows a
            // single space in place of the default null text.
            SizeMode = PictureSizeMode.Zoom;
            PictureStoreMode = PictureStoreMode.ByteArray;
            NullText = " ";
        }
        internal const string EditorName = "ElrivioPictureEdit";
        public BaseWinApplication Application { get; private set; }
        public IElrivioObjectSpace ObjectSpace { get; private set; }
        public ElrivioMemberInfo MemberInfo { get; private set; }
        public override string EditorTypeName
        {
            get
            {
                return ElrivioRepositoryItemPictureEdit.EditorName;
            }
        }
        public static void Register()
        {
            // The name check keeps a repeated call to Register from adding a duplicate entry.
            if (!EditorRegistrationInfo.Default.Editors.Contains(EditorName))
            {
                EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(DevExpress.ExpressApp.Win.Editors.XafPictureEdit), typeof(ElrivioRepositoryItemPictureEdit), typeof(PictureEditViewInfo), new PictureEditPainter(), true, EditImageIndexes.PictureEdit, typeof(BaseEditAccessible)));
            }
        }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            // When the source is another repository type, only the base settings are copied and
            // this item keeps its current context.
            ElrivioRepositoryItemPictureEdit? source = item as ElrivioRepositoryItemPictureEdit;
            if (source != null)
            {
                this.SetUp(source.ObjectSpace, source.MemberInfo, source.Application);
            }
        }
        public void SetUp(IElrivioObjectSpace objectSpace, ElrivioMemberInfo memberInfo, BaseWinApplication application)
        {
            ObjectSpace = objectSpace;
            MemberInfo = memberInfo;
            Application = application;
        }
    }
}
