namespace VELTETOR.Enterprise.Xaf.Win.Editors ;

using System ;
using DevExpress.ExpressApp.Editors ;
using DevExpress.ExpressApp.Model ;
using DevExpress.ExpressApp.Win.Editors ;

/// <summary>
/// A custom property editor, editing <seealso cref="Guid" /> values
/// </summary>
[PropertyEditor(typeof(Guid), true)]
public class ElrivioGuidPropertyEditor : DefaultPropertyEditor

{

	/// <summary>
	/// Instantiates new property editor
	/// </summary>
	/// <param name="objectType">The type of the corresponding object</param>
	/// <param name="model">The model interface</param>
	public ElrivioGuidPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }

}
