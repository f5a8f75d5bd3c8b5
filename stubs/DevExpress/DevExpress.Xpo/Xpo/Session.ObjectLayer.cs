// Stands in for the object layer of DevExpress.Xpo.Session (what a session reads and writes objects through: its parent
// session, else a layer over its data layer) and DevExpress.Xpo.SimpleObjectLayer, written from this project's callers.
using DevExpress.Xpo.Helpers;

namespace DevExpress.Xpo
{
    /// <summary>An object layer over a data layer.</summary>
    public class SimpleObjectLayer : IObjectLayer
    {
        public SimpleObjectLayer(IDataLayer dataLayer)
        {
            DataLayer = dataLayer;
        }

        public IDataLayer DataLayer { get; }
    }

    public partial class Session : IObjectLayerProvider, IObjectLayer
    {
        private SimpleObjectLayer simpleObjectLayer;

        IObjectLayer IObjectLayerProvider.ObjectLayer
        {
            get
            {
                if (ParentSession != null)
                {
                    return ParentSession;
                }

                if (simpleObjectLayer == null || !ReferenceEquals(simpleObjectLayer.DataLayer, DataLayer))
                {
                    simpleObjectLayer = new SimpleObjectLayer(DataLayer);
                }

                return simpleObjectLayer;
            }
        }
    }
}
