using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.Xaf.Code.Cloning
{
	/// <summary>
	/// Use the <see cref="CloningService.CustomCloneObject"/> eventhandler to adjust the <see cref="ClonedObject"/>.
	/// </summary>
	public class CustomCloneObjectEventArgs : EventArgs
	{
		/// <summary>
		/// Is the live cloned object.
		/// </summary>
		public object SourceObject { get; private set; }

		/// <summary>
		/// An independent clone of the object specified in the <see cref="SourceObject"/> property.
		/// <para>Which is by default modified by the <see cref="CloningService.CloneIdenticalNestedReferences"/> behavior.</para>
		/// </summary>
		public object ClonedObject { get; set; }

		/// <summary>
		/// When <see cref="ClonedObject"/> is set to Null (Nothing), the new object of this type will be created.
		/// <para>The new created object has the default values (even concerning cloning).</para>
		/// </summary>
		public Type TargetType { get; private set; }

		/// <summary>
		/// If <see cref="ClonedObject"/> is set to Null (Nothing), the new object is created in this target object space. 
		/// <para>Use <see cref="CreateDefaultTargetObjectSpace"/> to create a <see cref="ElrivioObjectSpace" />.</para>
		/// </summary>
		public IObjectSpace TargetObjectSpace { get; set; }

		/// <summary>
		/// Kept only to create the default target object space; Frame and View are stored but never
		/// read here.
		/// </summary>
		private XafApplication Application { get; set; }
		private Frame Frame { get; set; }
		private View View { get; set; }

		public CustomCloneObjectEventArgs(object sourceObject, Type targetType, XafApplication application, Frame frame, View view)
		{
			SourceObject = sourceObject;
			TargetType = targetType;
			Application = application;
			Frame = frame;
			View = view;
		}

		/// <summary>
		/// Only meaningful when the constructor received a non-null application; none of the
		/// constructor arguments are checked for null.
		/// </summary>
		public IObjectSpace CreateDefaultTargetObjectSpace()
		{
			return Application.CreateElrivioObjectSpace();
		}
	}
}
