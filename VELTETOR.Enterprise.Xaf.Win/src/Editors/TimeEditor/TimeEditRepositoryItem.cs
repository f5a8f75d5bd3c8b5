/*
 * Repository item for the time editor. Register adds the editor name to the default editor
 * registry, tying ElrivioTimeEdit, this class, ElrivioTimeEditViewInfo and a text-edit painter
 * together. The static constructor calls Register once per type. The instance constructor loads
 * the TimeSpan context image.
 */
using DevExpress.Accessibility;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.TimeEditor
{

    public class TimeEditRepositoryItem : RepositoryItemTimeSpanEdit
    {
        public delegate void EditorCreatedEventHandler(object sender, ElrivioTimeEdit editor);

        public const string EditorName = "TimeEditRepositoryItem";

        public override string EditorTypeName => EditorName;

        static TimeEditRepositoryItem()
        {
            Register();
        }

        public event EditorCreatedEventHandler EditorCreated;

        public TimeEditRepositoryItem()
        {
            var imgName = "Editor_TimeSpan";
            var imgInfo = ImageLoader.Instance.GetImageInfo(imgName);
            ImageOptionsExtension.AssignSmallImage(ContextImageOptions, imgInfo);
        }

        public static void Register()
        {
            // The Contains check keeps repeated calls, from the static constructor and from
            // TimeEditPropertyEditor, from adding the name twice. IsRegistered is set whether or
            // not an entry was added.
            if (!EditorRegistrationInfo.Default.Editors.Contains(EditorName))
            {
                EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(ElrivioTimeEdit), typeof(TimeEditRepositoryItem), typeof(ElrivioTimeEditViewInfo), new TextEditPainter(), true,
                    EditImageIndexes.TextEdit, typeof(TextEditAccessible)));
            }

            IsRegistered = true;
        }

        public static bool IsRegistered { get; private set; }

        /// <summary>
        /// EditorCreated fires only when the created editor is an ElrivioTimeEdit.
        /// </summary>
        public override BaseEdit CreateEditor()
        {
            var editor = base.CreateEditor();
            // Without subscribers, the editor is returned as the base created it and nothing is
            // raised.
            if (EditorCreated is not null)
            {
                if (editor is ElrivioTimeEdit elrivioEidt)
                {
                    EditorCreated(this, elrivioEidt);
                }
            }

            return editor;
        }
    }
}
