/*
 * Contract for a DMS list editor. It exposes its list-view model, application, object type and
 * collection source. It also holds replaceable lists of DMS data sources and groupings, along with
 * operations to refresh the editor and to save or apply the model.
 */
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.BusinessModelling.DMS;

namespace VELTETOR.Enterprise.Xaf.Code.DMS
{
    /// <summary>
    ///     The list editor for Dms.
    /// </summary>
    public interface IDmsListEditor
    {
        public IModelListView Model { get; }
        public XafApplication Application { get; }
        public ITypeInfo ObjectTypeInfo { get; }
        public CollectionSourceBase CollectionSource { get; }
        public List<DmsDataSource> DmsDataSources { get; set; }
        public List<DmsGrouping> DmsGrouping { get; set; }

        void Refresh();
        void SaveModel();
        void ApplyModel();
    }
}
