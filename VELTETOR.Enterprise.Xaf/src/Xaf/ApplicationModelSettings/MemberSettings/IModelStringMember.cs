/*
 * Member-node extension that picks the string property editor mode. The default is
 * StringPropertyEditorMode.Default, and values such as StripDiacritics or LettersOnly choose other
 * modes.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xaf.Editors;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings
{
    /// <summary>
    ///     Provides additional information about the <see cref="IModelMember" />
    /// </summary>
    public interface IModelStringMember : IModelNode
    {
        [Category("Behavior")]
        [Description("Mode of the string property editor")]
        [DefaultValue(StringPropertyEditorMode.Default)]
        StringPropertyEditorMode StringEditorMode { get; set; }
    }
}
