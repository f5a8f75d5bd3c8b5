/*
 * Pairs a captioned layout element with a model member. The lock flag and TargetClassType decide
 * whether the tab is kept when an aspect is cloned for translation.
 */
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization;

public class LocalizationTabItem : LocalizationItem {

    public bool LockTranslation { get; set; }
    public string TargetClassType { get; set; }

    public IModelLayoutElementWithCaption LayoutGroup { get; }
    public IModelMember ModelMember { get; }

    public LocalizationTabItem(IModelLayoutElementWithCaption layoutGroup, IModelMember modelMember) {
        LayoutGroup = layoutGroup;
        ModelMember = modelMember;
    }

    /// <summary>
    /// Built only from the inherited Name, so two tabs with the same Name get the same key.
    /// </summary>
    public override string GetKey() {
        return $"{Name}_LayoutTab";
    }
}
