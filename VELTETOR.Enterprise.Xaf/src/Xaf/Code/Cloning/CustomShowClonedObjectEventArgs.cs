/*
 * Carries a cloned object to a show handler, with its source object, the object space that holds
 * the clone and the show-view parameters. Being HandledEventArgs, it also gives the handler a
 * Handled flag.
 */
using DevExpress.ExpressApp;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Code.Cloning
{
	/// <summary>
	/// Use <see cref="CloningService.CustomShowClonedObject"/> to customize the <see cref="CloningService"/> showing behavior.
	/// </summary>
	public class CustomShowClonedObjectEventArgs : HandledEventArgs
	{
		public object SourceObject { get; private set; }
		public object ClonedObject { get; private set; }
		public IObjectSpace TargetObjectSpace { get; private set; }
		/// <summary>
		/// All four setters are private, so a handler cannot replace these values, only act on the
		/// objects they refer to.
		/// </summary>
		public ShowViewParameters ShowViewParameters { get; private set; }

		public CustomShowClonedObjectEventArgs(IObjectSpace targetObjectSpace, object sourceObject, object clonedObject, ShowViewParameters showViewParameters)
		{
			TargetObjectSpace = targetObjectSpace;
			SourceObject = sourceObject;
			ClonedObject = clonedObject;
			ShowViewParameters = showViewParameters;
		}
	}
}
