namespace VELTETOR.Enterprise.Xaf.Win.Editors;

using System;
using BusinessModelling.Organization;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors.Controls;
using Xaf.Win.Editors.Lookup;
using Xpo;

/// <summary>
/// An <seealso cref="ElrivioLookupPropertyEditor"/> control with an option to set the value to the current user Person
/// </summary>
/// <remarks>Recommended to be used as a <seealso cref="IPerson"/> editor only</remarks>
[PropertyEditor(typeof(IPerson), true)]
public class ElrivioPersonLookupPropertyEditor : ElrivioLookupPropertyEditor

{

	// ReSharper disable once InconsistentNaming
	private const string CURRENT_PERSON_BUTTON_ID = "CURRENT_PERSON_BUTTON" ;

	/// <summary>
	/// An instance of the available current person button (if such button is available)
	/// </summary>
	private EditorButton CurrentPersonButton { get ; set ; }

	/// <summary>
	/// Instantiates new property editor
	/// </summary>
	/// <param name="objectType">The type of the corresponding object</param>
	/// <param name="model">The model interface</param>
	public ElrivioPersonLookupPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
	{ }

	/// <inheritdoc />
	protected override void CreateEditorButtons(ElrivioLookupEdit lookupEdit)
	{
		base.CreateEditorButtons(lookupEdit) ;

		// The Tag is how ProcessEditorButtonClick tells this button apart from the base class
		// buttons.
		CurrentPersonButton = new EditorButton(ButtonPredefines.Glyph)
		                      {
			                      Caption = "CurrentPerson",
			                      ToolTip = Localization.LocalizationResource.VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Editors_ElrivioPersonLookupPropertyEditor_SetupRepositoryItem_Set_Current_Person_Logged,
			                      Tag = CURRENT_PERSON_BUTTON_ID
		                      } ;
		lookupEdit.Properties.Buttons.Add(CurrentPersonButton) ;
	}

	/// <inheritdoc />
	protected override void UpdateEditorButtonsAvailabilityCore(ElrivioLookupEdit lookupEdit)
	{
		// The button is null until CreateEditorButtons has run.
		if (CurrentPersonButton is not null)
		{
			// The button is hidden as well as disabled when editing is off, the editor is
			// read-only, there is no object space, or the session has no current user person.
			CurrentPersonButton.Enabled = AllowEdit && lookupEdit is not null && ObjectSpace is not null && !lookupEdit.ReadOnly &&
			                              ObjectSpace.ElrivioSession.HasCurrentUserPerson() ;
			CurrentPersonButton.Visible = CurrentPersonButton.Enabled ;
		}
	}

	/// <inheritdoc />
	protected override void ProcessEditorButtonClick(ElrivioLookupEdit lookupEdit, EditorButton button, string? buttonTag)
	{
		// Only this tag is handled here. Every other button goes to the base.
		if (buttonTag == CURRENT_PERSON_BUTTON_ID)
		{
			// Set the current user Person
			lookupEdit.EditValue = ObjectSpace!.GetObject(ObjectSpace.ElrivioSession.GetCurrentUserPerson()) ;
		}
		else
		{
			base.ProcessEditorButtonClick(lookupEdit, button, buttonTag) ;
		}
	}

}
