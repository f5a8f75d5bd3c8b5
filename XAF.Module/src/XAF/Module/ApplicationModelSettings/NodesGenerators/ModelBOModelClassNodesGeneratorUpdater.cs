/*
 * Rewrites the generated business-object model node. It selects the classes whose types live in
 * VELTETOR namespaces and applies report visibility to them as one array. For each selected class
 * implementing ICodeIdentifiedObject, it puts the Code member's string editor into search mode.
 * XAFModule registers it as an updater, so it runs on the node built by
 * ModelBOModelClassNodesGenerator.
 */
using System.Linq;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using VELTETOR;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Enterprise.Xaf.Editors;

namespace XAF.Module.ApplicationModelSettings.NodesGenerators
{
    public class ModelBOModelClassNodesGeneratorUpdater : ModelNodesGeneratorUpdater<ModelBOModelClassNodesGenerator>
    {
        public override void UpdateNode(ModelNode node)
        {
            // Any other kind of node passes through unchanged.
            if (node is IModelBOModel bomodel)
            {
                // Only classes whose namespace starts with "VELTETOR" are affected. Framework and
                // library classes keep their defaults.
                IModelClass[] modelClasses = bomodel.Where(i => i.TypeInfo.Type.Namespace.StartsWith("VELTETOR")).ToArray();

                modelClasses.SetVisibilityInReport();

                foreach (IModelClass modelClass in modelClasses)
                {
                    if (typeof(ICodeIdentifiedObject).IsAssignableFrom(modelClass.TypeInfo.Type))
                    {
                        // A code-identified class without a member named Code is skipped without
                        // error.
                        IModelMember? m = modelClass.FindMember("Code");
                        if (m is not null)
                        {
                            // The member is passed through ThrowIfNotType to get the string-member
                            // view that StringEditorMode needs.
                            IModelStringMember codeMember = ElrivioInvalidOperationException.ThrowIfNotType<IModelStringMember>(m, "codeMember");
                            codeMember.StringEditorMode = StringPropertyEditorMode.Search;
                        }
                    }
                }
            }
        }
    }
}
