/*
 * A read-only grid view for a DMS list control. Editable and CanShowEditor always return false, so
 * cells never open an in-place editor. The view swaps in its own view info with extra padding
 * between columns. It also widens the find-panel search to the control's annotation and
 * original-name columns when those columns exist and are allowed in find. The model synchronizer
 * members are empty: GetSynchronizer returns null and registering or removing a synchronizer does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Controls;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core;

public class DmsGridView : GridView, IModelSynchronizersHolder
{
    #region Fields

    /// <summary>
    /// Created in CreateViewInfo and kept so the view keeps a typed reference to the same object it
    /// assigns to fViewInfo.
    /// </summary>
    private ElrivioGridViewInfo _elrivioGridViewInfo;
    /// <summary>
    /// The owning list control; it supplies the property names that GetFindToColumnsCollection
    /// adds, and every access to it is null-conditional so a null control only skips those
    /// additions.
    /// </summary>
    private DmsListViewControl _listViewControl;

    #endregion Fields

    #region Properties

    public override bool Editable
    {
        get { return false; }
    }

    public override bool CanShowEditor { get { return false; } }

    #endregion Properties

    #region Constructors

    public DmsGridView(DmsListViewControl control, GridControl grid) : base(grid)
    {
        _listViewControl = control;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Replaces the base view info; the base class reads fViewInfo, so assigning the custom
    /// instance there is what makes it take effect.
    /// </summary>
    protected override void CreateViewInfo()
    {
        _elrivioGridViewInfo = new ElrivioGridViewInfo(this);

        // Have a bit of padding between columns
        _elrivioGridViewInfo.StaticAdd = ScaleDPI.ScaleVertical(2);
        fViewInfo = _elrivioGridViewInfo;
    }

    public event EventHandler<CustomModelSynchronizerEventArgs> CustomModelSynchronizer;

    /// <summary>
    /// Left empty, so assigning synchronizers to another column view has no effect on this view.
    /// </summary>
    public void AssignSynchronizers(ColumnView columnView)
    {
    }

    /// <summary>
    /// Starts from the base find columns and appends up to two more: the annotation column first,
    /// then the original-name column.
    /// </summary>
    protected override List<IDataColumnInfo> GetFindToColumnsCollection()
    {
        var columns = base.GetFindToColumnsCollection();
        // Skipped when the name is blank or the base list already has that field, which keeps the
        // same field from appearing twice in the find set.
        if (!string.IsNullOrWhiteSpace(_listViewControl?.AnnotationPropertyName) &&
            !columns.Any(x => x.FieldName == _listViewControl.AnnotationPropertyName))
        {
            // Only a column already present in this view can be added; a property name with no
            // matching column is ignored.
            var column = Columns.FirstOrDefault(x => x.FieldName == _listViewControl.AnnotationPropertyName);
            if (column != null)
            {
                if (IsAllowFindColumn(column))
                {
                    columns.Add(CreateIDataColumnInfoForFilter(column));
                }
            }
        }

        // Same steps as the annotation check, run separately so either column can be added without
        // the other.
        if (!string.IsNullOrWhiteSpace(_listViewControl?.OriginalNamePropertyName) &&
            !columns.Any(x => x.FieldName == _listViewControl.OriginalNamePropertyName))
        {
            var column = Columns.FirstOrDefault(x => x.FieldName == _listViewControl.OriginalNamePropertyName);
            if (column != null)
            {
                if (IsAllowFindColumn(column))
                {
                    columns.Add(CreateIDataColumnInfoForFilter(column));
                }
            }
        }

        return columns;
    }

    /// <summary>
    /// Always returns null; callers get no synchronizer for any component.
    /// </summary>
    public IModelSynchronizer GetSynchronizer(System.ComponentModel.Component component)
    {
        return null;
    }

    public void RegisterSynchronizer(System.ComponentModel.Component component, IModelSynchronizer modelSynchronizer)
    {
    }

    public void RemoveSynchronizer(System.ComponentModel.Component component)
    {
    }
    #endregion Methods
}
