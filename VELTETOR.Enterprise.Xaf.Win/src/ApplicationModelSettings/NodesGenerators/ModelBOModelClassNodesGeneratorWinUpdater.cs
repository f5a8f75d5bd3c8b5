/*
 * Attaches an updater to the model class nodes generator whose UpdateNode does nothing, so this
 * updater leaves the generated nodes unchanged.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.NodesGenerators;

internal sealed class ModelBOModelClassNodesGeneratorWinUpdater : ModelNodesGeneratorUpdater<ModelBOModelClassNodesGenerator> {
    public override void UpdateNode(ModelNode node) { }
}
