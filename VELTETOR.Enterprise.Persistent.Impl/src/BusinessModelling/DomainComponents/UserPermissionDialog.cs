/*
 * A non-persistent container for a user name and the list of permission rows shown in a permission
 * dialog. Init replaces the contents of the list rather than the list instance, so anything bound
 * to UserPersmissionItems keeps the same BindingList.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using System.Collections.Generic;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
	/// <summary>
	/// Container, pro zobrazeni permission dialogu
	/// </summary>
	[DomainComponent]
	[TypeId("6f616e00-863c-4113-b6e1-05d23bb73aea")]
	[RemoveXafView(RemoveViewType.Delete)]
	public class UserPermissionDialog : BaseNonPersistentClass
	{
		#region Constructor
		public UserPermissionDialog(Session session) : base(session)
		{
			// The list is created here so that Init has a list to clear on a fresh instance.
			UserPersmissionItems = new BindingList<UserPermissionItem>();
		} 
		#endregion Constructor

		#region Methods
		/// <summary>
		/// data is enumerated once, and the items are added in the order they come.
		/// </summary>
		public void Init(IEnumerable<UserPermissionItem> data, string userName)
		{
			UserName = userName;
			UserPersmissionItems.Clear();
			foreach (var item in data)
			{
				UserPersmissionItems.Add(item);
			}
		} 
		#endregion Methods

		#region Properties
		public string UserName { get; protected set; }
		public BindingList<UserPermissionItem> UserPersmissionItems { get; set; }
		#endregion Properties
	}
}
