/*
 * Declares a hook that receives the source object once cloning is done.
 */
namespace VELTETOR.Enterprise.BusinessModelling
{
	public interface IAfterCloningCustomization
	{
		void CustomizeAfterCloning(ElrivioBaseObject sourceObj);
	}
}
