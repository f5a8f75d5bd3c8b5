/*
 * Supplies an XAF WinForms property editor for BusinessModelType values, shown as a lookup over a
 * list of type rows. The constructor checks the attributes on the bound member. It rejects
 * criteria-based attributes and accepts only a DataSourceProperty that returns
 * IEnumerable<BusinessModelType> and does not use CustomCriteria null mode. The candidate rows
 * live in one list that ReloadDataSource refills when the current object changes and each time the
 * popup opens. User edits go from EditValueChanged into the bound member, then the value is
 * checked against the loaded rows and the read-only and clear-button state are recomputed.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.Xaf.Win.Editors.Types;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
	/// <summary>
	/// The second attribute argument registers this as the default editor for BusinessModelType
	/// members.
	/// </summary>
	[PropertyEditor(typeof(BusinessModelType), true)]
	public class BusinessModelTypePropertyEditor : PropertyEditor, IComplexViewItem, IInplaceEditSupport, IAppearanceFormat, IAppearanceBase, ISupportToolTip
	{
		public IElrivioXafApplication XafApplication { get; private set; }

		public IElrivioObjectSpace ObjectSpace { get; private set; }

		public DataSourcePropertyAttribute DataSourcePropertyAttribute { get; }

		public IMemberInfo DataSourcePropertyMemberInfo { get; }

		public BusinessModelTypeLookupEdit LookupEdit { get; private set; }

		private ElrivioMemberInfo ElrivioMemberInfo { get; set; }

		/// <summary>
		/// Rows offered by the lookup, cleared and rebuilt by ReloadDataSource; the initial
		/// capacity of 300 only presizes the list.
		/// </summary>
		private List<TypeRow> DataSource { get; } = new List<TypeRow>(300);


		/// <param name="objectType">The object type containing the bound property name.</param>
		/// <param name="model">The Model of the List View Column.</param>
		public BusinessModelTypePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
		{
			ElrivioMemberInfo = MemberInfo.ToElrivioMemberInfo();
			
			// For a path member the attribute checks below run against the final member of the
			// path, while MemberInfo stays the full path used to read and write the value.
			if (ElrivioMemberInfo.IsPathMember)
			{
				ElrivioMemberInfo = ElrivioMemberInfo.LastMember;
			}

			// Criteria attributes are refused because ReloadDataSource builds rows only from an
			// enumerable property or from the type cache, so there is no query for criteria to
			// filter.
			if (ElrivioMemberInfo.DataSourceCriteriaAttribute != null)
			{
				throw new InvalidOperationException($"Property of type {nameof(BusinessModelType)} cannot have DataSourceCriteria attribute! Use DataSourceProperty which will return IEnumerable<{nameof(BusinessModelType)}>. Member: {MemberInfo}");
			}
			if (ElrivioMemberInfo.DataSourceCriteriaPropertyAttribute != null)
			{
				throw new InvalidOperationException($"Property of type {nameof(BusinessModelType)} cannot have DataSourceCriteriaProperty attribute! Use DataSourceProperty which will return IEnumerable<{nameof(BusinessModelType)}>. Member: {MemberInfo}");
			}


			var dataSourceAttribute = ElrivioMemberInfo.FindAttribute<DataSourcePropertyAttribute>();
			if (dataSourceAttribute != null)
			{
				if (string.IsNullOrWhiteSpace(dataSourceAttribute.DataSourceProperty))
				{
					throw new InvalidOperationException($"DataSourceProperty attribute with empty {nameof(DataSourcePropertyAttribute.DataSourceProperty)} value. Member: {MemberInfo}");
				}
				else
				{
					// The data source name is resolved on the owner of the (last) member, so it
					// must name a sibling property.
					var dsPropInfo = ElrivioMemberInfo.Owner.FindMember(dataSourceAttribute.DataSourceProperty);
					if (dsPropInfo == null)
					{
						throw new InvalidOperationException($"DataSourceProperty attribute with invalid path to property. Member with DataSourceProperty: {MemberInfo}, {nameof(DataSourcePropertyAttribute.DataSourceProperty)} value: {dataSourceAttribute.DataSourceProperty}");
					}
					// A List<BusinessModelType> property passes, as does an IEnumerable of a
					// derived type through covariance; an IEnumerable<object> property fails.
					if (typeof(IEnumerable<BusinessModelType>).IsAssignableFrom(dsPropInfo.MemberType) == false)
					{
						throw new InvalidOperationException($"Property from the DataSourceProperty attribute must return IEnumerable<{nameof(BusinessModelType)}>. Member with DataSourceProperty: {MemberInfo}, {nameof(DataSourcePropertyAttribute.DataSourceProperty)} value: {dataSourceAttribute.DataSourceProperty}");
					}

					if (dataSourceAttribute.DataSourcePropertyIsNullMode == DataSourcePropertyIsNullMode.CustomCriteria)
					{
						throw new InvalidOperationException($"Property of type {nameof(BusinessModelType)} cannot have CustomCriteria in the DataSourcePropertyAttribute.DataSourcePropertyIsNullMode. Member with DataSourceProperty: {MemberInfo}, {nameof(DataSourcePropertyAttribute.DataSourceProperty)} value: {dataSourceAttribute.DataSourceProperty}");
					}

					// Both stay null when the attribute is absent, and ReloadDataSource then
					// offers all persistent cached types.
					DataSourcePropertyMemberInfo = dsPropInfo;
					DataSourcePropertyAttribute = dataSourceAttribute;
				}
			}
		}

		public void Setup(DevExpress.ExpressApp.IObjectSpace objectSpace, DevExpress.ExpressApp.XafApplication application)
		{
			XafApplication = application.ToElrivioXafApplication();
			ObjectSpace = objectSpace.ToElrivioObjectSpace();
		}

		/// <summary>
		/// Rows are reloaded before ValidateValue so the current edit value is checked against the
		/// new object's rows, not the previous object's.
		/// </summary>
		protected override void OnCurrentObjectChanged()
		{
			base.OnCurrentObjectChanged();

			ReloadDataSource();

			ValidateValue();

			UpdateLookupEditBySecurity();
		}

		protected override object CreateControlCore()
		{
			LookupEdit = new BusinessModelTypeLookupEdit();
			LookupEdit.Properties.ChangeTypeRows(DataSource);


			// Refreshing on every popup open picks up changes made to the current object after it
			// was loaded.
			LookupEdit.QueryPopUp += LookupEdit_QueryPopUp;

			UpdateLookupEditBySecurity();

			return LookupEdit;
		}

		private void LookupEdit_QueryPopUp(object sender, CancelEventArgs e)
		{
			ReloadDataSource();

			// A copy of the rows is handed to the control here.
			LookupEdit.Properties.ChangeTypeRows(DataSource.ToList());
		}

		/// <summary>
		/// Reapplies the editor's error message and icon to the control during validation; an empty
		/// message leaves the control's error text untouched.
		/// </summary>
		private void Control_Validating(object sender, CancelEventArgs e)
		{
			if (string.IsNullOrEmpty(ErrorMessage) == false && LookupEdit != null)
			{
				LookupEdit.ErrorText = ErrorMessage;
				LookupEdit.ErrorImageOptions.AssignSmallImage(ErrorIcon);
			}
		}

		/// <summary>
		/// Detaches the handlers added in OnControlCreated so the control no longer calls into this
		/// editor.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (LookupEdit != null)
				{
					LookupEdit.EditValueChanged -= LookupEdit_EditValueChanged;
					LookupEdit.Validating -= Control_Validating;
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnControlCreated()
		{
			base.OnControlCreated();
			// The initial value is read before EditValueChanged is hooked, so loading it does not
			// go through the write-back handler.
			ReadValue();
			LookupEdit.EditValueChanged += LookupEdit_EditValueChanged;
			LookupEdit.Validating += Control_Validating;
		}

		/// <summary>
		/// Example: AllowEdit true, a value set, but CurrentObject null gives a read-only edit with
		/// the clear button hidden; the button shows only when all three conditions allow editing.
		/// </summary>
		private void UpdateLookupEditBySecurity()
		{
			if (LookupEdit != null)
			{
				LookupEdit.ReadOnly = !AllowEdit || CurrentObject == null;

				if (LookupEdit.ClearButton != null)
				{
					LookupEdit.ClearButton.Visible = AllowEdit && LookupEdit.EditValue != null && CurrentObject != null;

					LookupEdit.ClearButton.Enabled = LookupEdit.ClearButton.Visible;
				}
			}
		}

		/// <summary>
		/// Specifies the message about validation rules broken because of the current Property Editor’s bound property.
		/// </summary>
		[Description("Specifies the message about validation rules broken because of the current Property Editor’s bound property.")]
		public override string ErrorMessage
		{
			get => base.ErrorMessage;
			// Before the control exists only the base stores the message; Control_Validating
			// copies it over later.
			set
			{
				if (LookupEdit != null)
				{
					LookupEdit.ErrorText = value;
				}

				base.ErrorMessage = value;
			}
		}

		/// <summary>
		/// Specifies the error icon displayed within the DXPropertyEditor when an error is associated with the editor.
		/// </summary>
		[Description("Specifies the error icon displayed within the DXPropertyEditor when an error is associated with the editor.")]
		public override ImageInfo ErrorIcon
		{
			get => base.ErrorIcon;
			set
			{
				LookupEdit?.ErrorImageOptions.AssignSmallImage(value);
				base.ErrorIcon = value;
			}
		}

		/// <summary>
		/// For in-place list editing, a keyed AllowEdit entry disables editing for this editor, and
		/// cells use a read-only string editor instead of the lookup.
		/// </summary>
		public DevExpress.XtraEditors.Repository.RepositoryItem CreateRepositoryItem()
		{
			AllowEdit["Disabled in listview (in ESENT property editor)"] = false;

			DevExpress.ExpressApp.Win.Editors.RepositoryItemStringEdit item = new DevExpress.ExpressApp.Win.Editors.RepositoryItemStringEdit();
			((DevExpress.XtraEditors.Repository.RepositoryItem)item).ReadOnly = true;

			return item;
		}

		#region LookupEditEventHandlers
		/// <summary>
		/// While ReadValue is setting the control, nothing is written back; a user change notifies
		/// the framework and then stores LookupEdit.EditValue in the member. Validation and button
		/// state refresh in both cases.
		/// </summary>
		private void LookupEdit_EditValueChanged(object sender, EventArgs e)
		{
			if (!IsValueReading)
			{
				OnControlValueChanged();

				MemberInfo.SetValue(CurrentObject, LookupEdit.EditValue);
			}

			ValidateValue();

			UpdateLookupEditBySecurity();
		}
		#endregion LookupEditEventHandlers

		protected override void OnAllowEditChanged()
		{
			base.OnAllowEditChanged();
			UpdateLookupEditBySecurity();
		}

		protected override object GetControlValueCore()
		{
			return LookupEdit.EditValue;
		}
		protected override void ReadValueCore()
		{
			BusinessModelType value = null;
			if (CurrentObject != null)
			{
				// The as cast turns a value of any other type into null rather than throwing.
				value = MemberInfo.GetValue(CurrentObject) as BusinessModelType;
			}


			LookupEdit.EditValue = value;
		}

		private string DefaultNullValuePrompt { get; set; }
		/// <summary>
		/// Shows an error context image when the edit value is not among the loaded rows (compared
		/// with ==). For example, if the object's data source property no longer yields the stored
		/// type, the alert appears; a null or listed value clears the SVG context image.
		/// </summary>
		private void ValidateValue()
		{
			if (LookupEdit == null)
			{
				return;
			}


			var bmType = LookupEdit.EditValue as BusinessModelType;
			if (bmType != null)
			{
				var dataSourceRow = LookupEdit.Properties.TypeRows.Any(x => x.BusinessModelType == bmType);
				if (dataSourceRow == false)
				{
					//As it is a readonly edit the record must be in the list to be set
					LookupEdit.Properties.ContextImageOptions.AssignImage("Alert_Error", 12);
					return;
				}
			}

			LookupEdit.Properties.ContextImageOptions.SvgImage = null;
		}

		/// <summary>
		/// With a DataSourceProperty, rows come from that property; if it returns null, SelectAll
		/// mode loads every persistent cached type and any other mode leaves the list empty.
		/// Without the attribute all persistent cached types are offered, and no current object
		/// always yields an empty list.
		/// </summary>
		private void ReloadDataSource()
		{
			DataSource.Clear();

			if (CurrentObject == null)
			{
				return;
			}


			if (DataSourcePropertyAttribute != null)
			{
				var dataSource = DataSourcePropertyMemberInfo.GetValue(CurrentObject) as IEnumerable<BusinessModelType>;
				if (dataSource != null)
				{
					foreach (var o in dataSource)
					{
						DataSource.Add(new TypeRow(o));
					}
				}
				else
				{
					if (DataSourcePropertyAttribute.DataSourcePropertyIsNullMode == DataSourcePropertyIsNullMode.SelectAll)
					{
						foreach (var x in XpoCache.GetAllModelTypes().Where(x => x.IsPersistent == true))
						{
							DataSource.Add(new TypeRow(x));
						}
					}
				}
			}
			else
			{
				foreach (var x in XpoCache.GetAllModelTypes().Where(x => x.IsPersistent == true))
				{
					DataSource.Add(new TypeRow(x));
				}
			}
		}


		#region IAppearanceFormat Members

		/// <summary>
		/// Conversions are plain enum casts between DXFontStyle and System.Drawing.FontStyle, so
		/// the flag values carry over by number.
		/// </summary>
		DevExpress.Drawing.DXFontStyle IAppearanceFormat.FontStyle
		{
			get
			{
				if (LookupEdit != null)
				{
					return (DevExpress.Drawing.DXFontStyle)LookupEdit.Font.Style;
				}
				return (DevExpress.Drawing.DXFontStyle)DevExpress.Utils.AppearanceObject.DefaultFont.Style;
			}
			set
			{
				if (Control != null)
				{
					LookupEdit.Font = new System.Drawing.Font(LookupEdit.Font, (System.Drawing.FontStyle)value);
				}
			}
		}
		System.Drawing.Color IAppearanceFormat.FontColor
		{
			get
			{
				if (LookupEdit != null)
				{
					return LookupEdit.ForeColor;
				}
				return System.Drawing.Color.Empty;
			}
			set
			{
				if (LookupEdit != null)
				{
					LookupEdit.ForeColor = value;
				}
			}
		}
		System.Drawing.Color IAppearanceFormat.BackColor
		{
			get
			{
				if (LookupEdit != null)
				{
					return LookupEdit.BackColor;
				}
				return System.Drawing.Color.Empty;
			}
			set
			{
				if (LookupEdit != null)
				{
					LookupEdit.BackColor = value;
				}
			}
		}
		#endregion

		#region ISupportToolTip Members
		/// <summary>
		/// Only non-empty model values overwrite the control's tooltip text and title, and a None
		/// icon type keeps the current icon; the icon is cast by value between the two
		/// ToolTipIconType enums.
		/// </summary>
		void ISupportToolTip.SetToolTip(object element, IModelToolTip model)
		{
			if (model == null || !(element is DevExpress.XtraEditors.BaseControl control))
			{
				return;
			}
			if (!string.IsNullOrEmpty(model.ToolTip))
			{
				control.ToolTip = model.ToolTip;
			}
			if (model is IModelToolTipOptions toolTipOptions)
			{
				if (!string.IsNullOrEmpty(toolTipOptions.ToolTipTitle))
				{
					control.ToolTipTitle = toolTipOptions.ToolTipTitle;
				}

				if (toolTipOptions.ToolTipIconType != DevExpress.Persistent.Base.ToolTipIconType.None)
				{
					control.ToolTipIconType = (DevExpress.Utils.ToolTipIconType)toolTipOptions.ToolTipIconType;
				}
			}
		}
		#endregion
		/// <summary>
		/// These reset methods dereference LookupEdit directly, so they require the control to have
		/// been created.
		/// </summary>
		public void ResetFontStyle()
		{
			LookupEdit.Properties.Appearance.Reset();
		}
		public void ResetFontColor()
		{
			LookupEdit.ForeColor = System.Drawing.Color.Empty;
		}
		public void ResetBackColor()
		{
			LookupEdit.BackColor = System.Drawing.Color.Empty;
		}
	}
}
