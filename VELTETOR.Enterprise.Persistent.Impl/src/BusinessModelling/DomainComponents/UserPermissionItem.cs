/*
 * One row of the permission table. It implements ITreeNode so rows can nest through Parent and
 * Children. Each operation column holds a UserPermissionItemStatus. GetStatus turns a boolean
 * access flag into that status.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
	/// <summary>
	/// Jednotlivy radek v tabulce s permissions
	/// </summary>
	[TypeId("0b4bdb16-ef7a-4757-b93c-c98aa097ddcc")]
	[DomainComponent]
	public class UserPermissionItem : BaseNonPersistentClass, ITreeNode
	{
		#region Constructor
		public UserPermissionItem(Session session) : base(session)
		{
			// Children starts as an empty BindingList. Adding a child does not set that child's
			// Parent.
			Children = new BindingList<UserPermissionItem>();
		} 
		#endregion Constructor

		#region Methods
		/// <summary>
		/// Gives only two results: False for no access and True for access.
		/// </summary>
		public static UserPermissionItemStatus GetStatus(bool access)
		{
			if (!access)
			{
				return UserPermissionItemStatus.False;
			}
			return UserPermissionItemStatus.True;
		} 
		#endregion Methods

		#region Properties
		[Browsable(false)]
		public string FullName { get; set; }
		public string Name { get; set; }
		public string Criteria { get; set; }
		public UserPermissionItemStatus Read { get; set; }
		public UserPermissionItemStatus Write { get; set; }
		public UserPermissionItemStatus Delete { get; set; }
		public UserPermissionItemStatus Navigate { get; set; }
		public UserPermissionItemStatus Create { get; set; }
		public ITreeNode Parent { get; set; }
		public IBindingList Children { get; set; } 
		#endregion Properties
	}
}
