/*
 * A non-persistent dialog object that pairs a spreadsheet data set with the region map telling
 * where its data lies in the workbook. The attribute on SpreadSheet names the sibling property
 * that holds the map. Both setters go through SetPropertyValue, so each change raises property
 * notifications.
 */
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents.Spreadsheet;
using VELTETOR.Enterprise.BusinessModelling.General;
using System.ComponentModel;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
	[DomainComponent]
	[TypeId("bdab5b83-b9bf-489b-866d-af5e295e178b")]
	[RemoveXafView(RemoveViewType.Delete)]
	public class SpreadSheetDialog : BaseNonPersistentClass
	{
		private SpreadSheetDataTableSet spreadSheet;
		public const string SpreadSheetPropertyName = nameof(SpreadSheet);
		private SpreadsheetRegionMap spreadSheetRegionMap;
		public const string SpreadSheetRegionMapPropertyName = nameof(SpreadSheetRegionMap);

		public SpreadSheetDialog(Session alternativeSession) : base(alternativeSession)
		{
		}

		/// <summary>
		/// nameof keeps the link to the map property correct if it is renamed. The single-space
		/// display name leaves the editor with no visible caption.
		/// </summary>
		[SpreadsheetRegionMapProperty(nameof(SpreadSheetRegionMap))]
		[VisibleInLookupListView(false)]
		[VisibleInListView(false)]
		[DisplayName(" ")]
		public SpreadSheetDataTableSet SpreadSheet
		{
			get => spreadSheet;
			set => SetPropertyValue(SpreadSheetPropertyName, ref spreadSheet, value);
		}
		/// <summary>
		/// The map is hidden from the detail view, so only the spreadsheet itself is shown there.
		/// </summary>
		[VisibleInDetailView(false)]
		public SpreadsheetRegionMap SpreadSheetRegionMap
		{
			get { return spreadSheetRegionMap; }
			set
			{
				SetPropertyValue(SpreadSheetRegionMapPropertyName, ref spreadSheetRegionMap, value);
			}
		}


	}
}
