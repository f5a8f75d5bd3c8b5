using DevExpress.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling
{
	/// <summary>
	/// The Changed event can be used for objects with unit of work isolation level
	/// </summary>
	public interface IObjectChanged
	{
		/// <summary>
		/// Raised on object changes; meant for unit of work isolation.
		/// </summary>
		event ObjectChangeEventHandler Changed;
	}
}
