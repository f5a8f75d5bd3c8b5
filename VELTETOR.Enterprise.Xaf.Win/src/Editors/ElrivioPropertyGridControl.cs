using DevExpress.Persistent.Base;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;
using VELTETOR.Enterprise.Xaf.Win.Editors.PropertyGrid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Point = System.Drawing.Point;
using ToolTipIconType = DevExpress.Utils.ToolTipIconType;
using DevExpress.ExpressApp.Win.Editors;
#if EXL
using VELTETOR.Utils;
namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    public class ElrivioPropertyGridControl : DevExpress.XtraVerticalGrid.PropertyGridControl
    {
        Dictionary<string, UnboundRow> UnboundRows { get; } = new Dictionary<string, UnboundRow>(10);
        public ElrivioPropertyGridControl() :base()
        {
            CustomPropertyDescriptors += ElrivioPropertyGridControl_CustomPropertyDescriptors;
            CustomRecordCellEdit += ElrivioPropertyGridControl_CustomRecordCellEdit;
            var palette = CommonSkins.GetSkin(LookAndFeel).SvgPalettes["DefaultSkinPalette"];
            Appearance.ReadOnlyRow.ForeColor = palette["Foreground 100"]?.Value ?? DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(LookAndFeel, Color.Black);
            Appearance.ReadOnlyRecordValue.ForeColor = palette["Foreground 50"]?.Value ?? DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(LookAndFeel, Color.DarkGray);
			
            ToolTipController = new ToolTipController();
            ToolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;
        }

        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl is ElrivioPropertyGridControl editor)
            {
                VGridHitInfo hitInfo = editor.CalcHitInfo(e.ControlMousePosition);
                if (hitInfo.HitInfoType == HitInfoTypeEnum.RecordCellButton)
                {
                    if (hitInfo.Row is PGridEditorRow row && TryGetUnboundRow(row.Properties.FieldName, out var unboundRow) && !string.IsNullOrWhiteSpace(unboundRow.ErrorMessage))
                    {
                        e.Info = new ToolTipControlInfo(unboundRow.Name, unboundRow.ErrorMessage,
                            "Nevalidní hodnota", ToolTipIconType.Error);
                    }
                }
            }
        }

        private void ElrivioPropertyGridControl_CustomRecordCellEdit(object sender, GetCustomRowCellEditEventArgs e)
        {
            if (TryGetUnboundRow(e.Row.Properties.FieldName, out var targetRow))
            {
                if (e.Row.Properties.RowType == typeof(string))
                {
                    if (targetRow.PredefinedValues?.Count > 0)
                    {
                        var combo = new RepositoryItemComboBox();
                        var items = targetRow.PredefinedValues.OrderBy(x => x);
                        foreach (var item in items)
                        {
                            combo.Items.Add(item);
                        }
                        if (targetRow.AllowOnlyPredefinedValues)
                        {
                            combo.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                        }
                        e.RepositoryItem = combo;
                    }
                    else
                    {
                        e.RepositoryItem = new RepositoryItemStringEdit();
                    }
                }
                else if (e.Row.Properties.RowType == typeof(DateTime) || e.Row.Properties.RowType == typeof(DateTime?))
                {
                    e.RepositoryItem = new RepositoryItemDateTimeEdit();
                }
                else if (e.Row.Properties.RowType == typeof(int) || e.Row.Properties.RowType == typeof(int?))
                {
                    e.RepositoryItem = new RepositoryItemIntegerEdit();
                }
                else if (e.Row.Properties.RowType == typeof(double) || e.Row.Properties.RowType == typeof(double?))
                {
                    var p = new RepositoryItemDoubleEdit()
                    {
                        DisplayFormat = { FormatString = "#,0.##" },
                        EditMask = ""
                    };
                    p.UseMaskAsDisplayFormat = false;
                    e.RepositoryItem = p;
                }
                else if (e.Row.Properties.RowType == typeof(decimal) || e.Row.Properties.RowType == typeof(decimal?))
                {
                    var p = new RepositoryItemDecimalEdit()
                    {
                        DisplayFormat = { FormatString = "#,0.##" },
                        EditMask = ""
                    };
                    p.UseMaskAsDisplayFormat = false;
                    e.RepositoryItem = p;
                }
                else if (e.Row.Properties.RowType == typeof(bool) || e.Row.Properties.RowType == typeof(bool?))
                {
                    e.RepositoryItem = new RepositoryItemBooleanEdit();
                }
                e.Row.Properties.ReadOnly = e.Row.Properties.IsSourceReadOnly;

                if (!string.IsNullOrWhiteSpace(targetRow.DisplayFormat))
                {
                    if (e.RepositoryItem is RepositoryItemTextEdit textEdit)
                    {
                        textEdit.UseMaskAsDisplayFormat = false;
                    }
                    e.Row.Properties.DisplayFormat.FormatString = targetRow.DisplayFormat;
                    e.RepositoryItem.DisplayFormat.FormatString = targetRow.DisplayFormat; // popup calendar
                    e.RepositoryItem.EditFormat.FormatString = targetRow.EditMask; // popup calendar
                    if (e.RepositoryItem is RepositoryItemDateTimeEdit dateTimeEdit)
                    {
                        dateTimeEdit.EditMask = targetRow.EditMask;
                    }
                }

                if (e.RepositoryItem is RepositoryItemTextEdit repositoryTextEdit)
                {
                    if (!string.IsNullOrWhiteSpace(targetRow.ErrorMessage))
                    {
                        repositoryTextEdit.ContextImageOptions.AssignSmallImage("Alert_Error");
                        repositoryTextEdit.NullValuePromptForeColor = Color.Red;
                        repositoryTextEdit.ShowNullValuePrompt = ShowNullValuePromptOptions.EditValueChanged | ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.FocusOut;
                        repositoryTextEdit.NullValuePrompt = targetRow.ErrorMessage;
                        repositoryTextEdit.EditValueChanged += EditValueChanged;
                        repositoryTextEdit.Disposed += RepositoryTextEdit_Disposed;
                        repositoryTextEdit.ShowNullValuePromptWhenFocused = true;
                        void EditValueChanged(object sender, EventArgs e)
                        {
                            if (sender is TextEdit textEdit)
                            {
                                textEdit.Properties.NullValuePrompt = null;
                                textEdit.Properties.ContextImageOptions.Image = null;
                                textEdit.Properties.ContextImageOptions.SvgImage = null;
                            }
                            targetRow.ErrorMessage = null;
                        }
                        void RepositoryTextEdit_Disposed(object sender, EventArgs e)
                        {
                            if (sender is RepositoryItemTextEdit textEdit)
                            {
                                textEdit.EditValueChanged -= EditValueChanged;
                                textEdit.Disposed -= RepositoryTextEdit_Disposed;
                            }
                        }
                    }
                }
            }
        }
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CustomPropertyDescriptors -= ElrivioPropertyGridControl_CustomPropertyDescriptors;
			}
			base.Dispose(disposing);
		}
		private void ElrivioPropertyGridControl_CustomPropertyDescriptors(object sender, CustomPropertyDescriptorsEventArgs e)
        {
            // reading
            if (ReferenceEquals(SelectedObject, e.Source))
            {
                ArrayList newProps = new ArrayList(e.Properties);
                newProps.AddRange(UnboundRows.Values);
                PropertyDescriptor[] properties = new PropertyDescriptor[newProps.Count];
                newProps.ToArray().CopyTo(properties, 0);
                e.Properties = new PropertyDescriptorCollection(properties);
            }
        }
        /// <summary>
        /// Adds an UnboundRow that is shown after the properties of the selected object.
        /// </summary>
        /// <param name="fieldName">A string that is this UnboundRow's unique "fieldName".</param>
        /// <param name="caption">A System.String which is this UnboundRow's "caption".</param>
        /// <param name="valueType">A Type which this UnboundRow's "valueType".</param>
        /// <returns>The newly created UnboundRow.</returns>
        public UnboundRow AddUnboundRow(string fieldName, string caption, Type valueType)
        {
            var newRow = new UnboundRow(fieldName, caption, valueType);
            if (!UnboundRows.TryAdd(fieldName,newRow))
            {
                throw new InvalidOperationException("Duplicit unbound rows with fieldName '" + fieldName +  "'");
            };
            return newRow;
        }

        /// <summary>
        /// Deletes all rows from the UnboundRows collection.
        /// </summary>
        public void ClearUnboundRows()
        {
            UnboundRows.Clear();
        }

        public bool TryGetUnboundRow(string fieldName, out UnboundRow row)
        {
            return UnboundRows.TryGetValue(fieldName, out row);
        }
    }
}
#endif
