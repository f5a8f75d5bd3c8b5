namespace VELTETOR.Enterprise.Xaf.Win.Editors ;

using System ;
using System.Collections.Generic ;
using System.ComponentModel;
using DevExpress.ExpressApp.Win.Editors ;
using Dashboards ;

/// <summary>
/// Represents a set of editors options to customize the application
/// </summary>
public static class ElrivioXafEditorsOptions

{

	/// <summary>
	/// Supplies the default property editor type for the modelType specified
	/// </summary>
	/// <param name="modelType">The model type</param>
	/// <returns>The corresponding default property editor type, if available; <strong>modelType</strong>, otherwise</returns>
	public static Type GetPropertyEditorType(Type modelType) { return DevExpressToEsentEditorMappings.TryGetValue(modelType, out Type propertyEditorType) ? propertyEditorType : modelType ; }

	/// <summary>
	/// Specifies which available extenders are attached and executed
	/// </summary>
	[DefaultValue("All")]
	public static ElrivioXafDashboardExtenders DashboardExtenders { get ; set ; } = ElrivioXafDashboardExtenders.All ;

	/// <summary>
	/// Mappings bet DevExpress default property editor types and VELTETOR.Enterprise default proeprty editor types
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static Dictionary<Type, Type> DevExpressToEsentEditorMappings { get ; } =

		new ()

			{
				{ typeof(GridListEditor), typeof(ElrivioGridListEditor) },
				{ typeof(LookupPropertyEditor), typeof(ElrivioLookupPropertyEditor) },
				{ typeof(ObjectPropertyEditor), typeof(ElrivioObjectPropertyEditor) },
				{ typeof(DevExpress.ExpressApp.Win.Editors.BooleanPropertyEditor), typeof(BooleanPropertyEditor) },
				{ typeof(EnumPropertyEditor), typeof(ElrivioEnumPropertyEditor) },
				{ typeof(PopupCriteriaPropertyEditor), typeof(ElrivioPopupCriteriaPropertyEditor) },
				{ typeof(DatePropertyEditor), typeof(DateTimePropertyEditor) },
				{ typeof(DevExpress.ExpressApp.Win.Editors.FloatPropertyEditor), typeof(FloatPropertyEditor) },
				{ typeof(DevExpress.ExpressApp.Win.Editors.IntegerPropertyEditor), typeof(IntegerPropertyEditor) },
				{ typeof(DevExpress.ExpressApp.Win.Editors.LongPropertyEditor), typeof(LongPropertyEditor) },
				{ typeof(DevExpress.ExpressApp.Win.Editors.StringPropertyEditor), typeof(StringPropertyEditor) },
				{ typeof(DevExpress.ExpressApp.Win.Editors.DoublePropertyEditor), typeof(DoublePropertyEditor) },
			} ;

}
