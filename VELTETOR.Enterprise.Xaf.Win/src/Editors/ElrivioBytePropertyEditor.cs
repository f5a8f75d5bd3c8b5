namespace VELTETOR.Enterprise.Xaf.Win.Editors ;

using System ;
using Code ;
using DevExpress.ExpressApp ;
using DevExpress.ExpressApp.Editors ;
using DevExpress.ExpressApp.Model ;
using DevExpress.ExpressApp.Win.Editors ;
using DevExpress.XtraEditors.Repository ;
using Xpo ;

/// <summary>
/// Represents a property editor, editing bytes
/// </summary>
[PropertyEditor(typeof(byte), true)]
public class ElrivioBytePropertyEditor : BytePropertyEditor, IComplexViewItem

{

	#region Protected properties

	/// <summary>
	/// Gets the object responsible for editor specific button handling
	/// </summary>
	protected ElrivioEditorButtonHelper EditorButtonHelper { get ; } = new () ;

	/// <summary>
	/// Gets the object responsible for editors refresh
	/// </summary>
	protected EditorRefreshHelper EditorRefreshHelper { get ; } = new () ;

	#endregion

	#region Constructors

	/// <summary>
	/// Creates <strong>ElrivioBytePropertyEditor</strong> class instance
	/// </summary>
	/// <param name="objectType">Owner object type</param>
	/// <param name="model">The model interface</param>
	public ElrivioBytePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
	{
		const string sBYTE_VALUE = "SByteValue" ;

		_ = model.PropertyName == sBYTE_VALUE ;
	}

	#endregion

	#region Setup

	/// <summary>
	/// Sets up the specified item.
	/// </summary>
	/// <param name="item">The repository item.</param>
	protected override void SetRepositoryItemReadOnly(RepositoryItem item, bool readOnly)
	{
		// The base runs first, so its read-only handling is applied before mouse wheel input is
		// turned off.
		base.SetRepositoryItemReadOnly(item, readOnly) ;

		switch (item)
		{
			case RepositoryItemTextEdit textEdit :
				// With the wheel off, scrolling over the field cannot step the byte value.
				textEdit.AllowMouseWheel = false ;
				break ;
		}
	}

	/// <summary>
	/// Sets up the specified item.
	/// </summary>
	/// <param name="item">The repository item.</param>
	protected override void SetupRepositoryItem(RepositoryItem item)
	{
		base.SetupRepositoryItem(item) ;

		switch (item)
		{
			case RepositoryItemSpinEdit spinEdit :
				// The spin range is narrowed from the model's own settings rather than left at the
				// full byte range.
				spinEdit.UpdateValueRange(Model) ;
				EditorButtonHelper.SetupRepositoryButtonEdit(spinEdit) ;
				break ;
		}
	}

	#endregion

	#region Elrivio

	/// <summary>
	/// Releases unmanaged and, optionally, managed resources.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		// The helpers are released on every Dispose call, whatever the value of disposing, and
		// before the base.
		EditorButtonHelper.ExecuteDispose() ;
		EditorRefreshHelper.ExecuteDispose() ;

		base.Dispose(disposing) ;
	}

	/// <summary>
	/// Raises the control created event.
	/// </summary>
	protected override void OnControlCreated()
	{
		// The base runs first so Control exists before select-on-enter and the refresh helper are
		// attached to it.
		base.OnControlCreated() ;

		Control.RegisterSelectTextOnEnter() ;
		EditorRefreshHelper.OnControlCreated(Control, Model) ;
	}

	/// <summary>
	/// Handles the creation of the corresponding RepositoryItem object.
	/// </summary>
	/// <returns>A <see cref="RepositoryItem" /> object</returns>
	protected override RepositoryItem CreateRepositoryItem()
	{
		var repositoryItem = base.CreateRepositoryItem() ;

		switch (repositoryItem)
		{
			case RepositoryItemTextEdit textEdit :
				// The repository item gets select-on-enter too, so in-place editors behave like
				// the standalone control.
				textEdit.RegisterSelectTextOnEnter() ;
				break ;
		}

		return(repositoryItem) ;
	}

	#endregion

	#region IComplexViewItem Members

	/// <inheritdoc cref="IComplexViewItem.Setup" />
	public void Setup(IObjectSpace objectSpace, XafApplication application)
	{
		_objectSpace = objectSpace.ToElrivioObjectSpace() ;
		_application = application.ToElrivioXafWinApplication() ;

		// The refresh helper receives the converted object space and application, not the raw
		// framework instances.
		EditorRefreshHelper.Setup(_objectSpace, _application) ;
	}

	/// <summary>
	/// ObjectSpace object that was provided to the current view
	/// </summary>
	// ReSharper disable once InconsistentNaming
	private IElrivioObjectSpace _objectSpace ;

	/// <summary>
	/// Application object to retrieve controllers
	/// </summary>
	// ReSharper disable once InconsistentNaming
	private BaseWinApplication _application ;

	#endregion

}
