/*
 * Moves StoredViewData to and from a list view's model node: SaveToModel writes it, LoadFromModel
 * reads it back.
 */
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;

namespace VELTETOR.Enterprise.Xaf.Win.Code.StoredObjects
{
	public interface IStoredObjectModelHandler
	{
		void SaveToModel(IModelListView modelView, StoredViewData storedData);

		void LoadFromModel(IModelListView modelView, StoredViewData storedData);
	}
}
