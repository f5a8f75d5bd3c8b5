/*
 * Shows translated property names in the Excel-style filter popup of the audit record grid. The
 * change only applies when the grid loads data in a mode other than Client. On view control
 * creation it subscribes the grid view's Excel filter popup events and turns off the auto-filter
 * row cell for the PropertyNameAlias column. The data handler then rebuilds that column's popup
 * list so each stored value keeps its raw text as the filter value but shows a title resolved from
 * its business model type.
 */
using System;
using DevExpress.ExpressApp.Editors;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.BusinessModelling.NonPersistent;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Utils;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Xpo;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Ribbons;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

public class AuditRecordWinViewLogic : ElrivioWinViewLogic
{
    public AuditRecordWinViewLogic()
    {
        TargetObjectType = typeof(Enterprise.BusinessModelling.AuditRecord);
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        // The handlers are attached only for a grid list editor whose data access mode is not
        // Client; in Client mode the popup keeps its default behaviour.
        if (IsGridListEditor(out var gridListEditor) &&
            gridListEditor.GridListEditor.Model.DataAccessMode != CollectionSourceDataAccessMode.Client)
        {
            gridListEditor.GridView.FilterPopupExcelData += GridView_FilterPopupExcelData;
            gridListEditor.GridView.ShowFilterPopupExcel += GridView_ShowFilterPopupExcel;
            gridListEditor.GridView.FilterPopupExcelQueryFilterCriteria += GridView_FilterPopupExcelQueryFilterCriteria;
            gridListEditor.GridView.FilterPopupExcelCustomizeTemplate += GridView_FilterPopupExcelCustomizeTemplate;
           

            //WORKERROUND - Kolona PropertyNameAlias je kolona je string, obsahuje jak název property (String, proto by neměla mít operátory jako menší více a podobně),
            //Správný filtr je se podle typu vybraného sloupce a nastaví se vlastní seznam esktrance do rozeviraciho seznamu.
            foreach (var columnInfo in gridListEditor.Columns)
            {
                // The column is found by its field name, so renaming the member breaks this match
                // silently.
                if (columnInfo.FieldName == "PropertyNameAlias")
                {
                    if (columnInfo.GridLikeColumn is GridColumn gc)
                    {
                        gc.OptionsFilter.AllowAutoFilter = false;
                    }
                }
            }
        }       
    } 

    private void GridView_FilterPopupExcelData(object sender, FilterPopupExcelDataEventArgs e)
    {
        if (e.Column.FieldName == "PropertyNameAlias")
        {
            // The default entries are cleared first so that every value is added again below, this
            // time with a computed title; without this the list would hold duplicates.
            e.ClearData();
            for (int valueIndex = 0; valueIndex < e.Values.Length; valueIndex++)
            {
                string value = (string)e.Values[valueIndex];
                //prepare title
                (int? type, string name) = AuditRecord.ParsePropertyName(value);
                string title = name;

                if (type != null)
                {
                    var bt = VELTETOR.Enterprise.Xpo.XpoCache.BusinessModelTypeRepository.GetType(type.Value);

                    // Translation is only attempted when the repository returns a valid type; a
                    // missing or invalid type falls back to the plain name.
                    if (bt?.IsValid == true)
                        title = XpoCache.FindTranslation(bt.SystemType, name);
                }
                // The raw value is passed as the data so the filter criteria still compare against
                // the stored string; only the displayed text changes.
                e.AddData(value, title, false);
            }
        }
    }

    private void GridView_FilterPopupExcelQueryFilterCriteria(object sender, FilterPopupExcelQueryFilterCriteriaEventArgs e)
    {
    }

    private void GridView_ShowFilterPopupExcel(object sender, FilterPopupExcelEventArgs e)
    {
    }

    private void GridView_FilterPopupExcelCustomizeTemplate(object sender, FilterPopupExcelCustomizeTemplateEventArgs e)
    {
    }
}
