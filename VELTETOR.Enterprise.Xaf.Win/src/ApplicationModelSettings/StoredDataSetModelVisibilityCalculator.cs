using DevExpress.ExpressApp.Model;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xaf.Win.Editors;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings {
    /// <summary>
    /// Klasse, welde die Sichtbarkeit der entsprechenden Einstellungen beim StoredDataSet von der Editor-Art abhängig macht.
    /// </summary>
    public class StoredDataSetModelVisibilityCalculator : IModelIsVisible {
        /// <summary>
        /// Methode, welche die Sichtbarkeit der entsprechenden Einstellungen beim StoredDataSet von der Editor-Art abhängig macht.
        /// </summary>
        /// <param name="node">Der Knoten aus dem anderen Model</param>
        /// <param name="propertyName">Name des Properties</param>
        /// <returns>True = das Model ist für die Konfiguration sichtbar, false = nicht sichtbar.</returns>
        public bool IsVisible(IModelNode node, string propertyName) {
            // The StoredDataSet settings only make sense for the grid editor, so they are hidden
            // for detail views and for list views with other editors.
            return ((node is IModelListView modelListView)) && (modelListView.EditorType == typeof(ElrivioGridListEditor));
        }
    }
}
