/*
 * Keeps a DevExpress pivot grid's fields in step with an XAF list view and its application model.
 * AddAllRelevantFields puts every bindable field that is in no area yet into the filter area,
 * captions it from the saved layout or a translation, and then hands over to
 * RemoveAllIrrelevantFields, which uses IsRelevantField to prune the filter area.
 * EnsureMandatoryFields collects the property names from the model's sorting and, when enabled,
 * the range control property, and places those fields in the filter or column area.
 * MoveToFilterArea and ClearFilterArea call it inside one update batch, so those fields survive
 * their clearing. SetPivotGridFieldFormat resolves a field path to a model member and copies its
 * display format, using a caller-owned dictionary that caches model classes by type.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.PivotGrid;
using DevExpress.Utils;
using DevExpress.Xpo.DB;
using DevExpress.XtraPivotGrid;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings;
using VELTETOR.Enterprise.Xaf.Win.Logic;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;


namespace VELTETOR.Enterprise.Xaf.Win.Code.Pivot
{
    public static class PivotHelper
    {
        /// <summary>
        /// Backing list for IrrelevantFields; it is built on the first read and then shared by
        /// every later relevance check.
        /// </summary>
        static List<Type> irrelevantFields = null;
        public static List<Type> IrrelevantFields
        {
            get
            {
                if (irrelevantFields == null)
                {
                    // Subclasses count too, since IsRelevantField tests these entries with
                    // IsAssignableFrom.
                    irrelevantFields = new List<Type>()
                    { 
                        typeof(Image),
                        typeof(SystemSetup)
                    };
                }
                return irrelevantFields;
            }
        }
 
        /// <summary>
        /// Only filter-area fields are checked, so an irrelevant field that the user dragged into
        /// the data, row or column area is kept.
        /// </summary>
        public static void RemoveAllIrrelevantFields(PivotGridControl pivotGridControl, ListView listView)
        {
            pivotGridControl.BeginUpdate();

            // ToArray takes a snapshot, so fields can be removed from Fields while this loop runs.
            foreach (var field in pivotGridControl.Fields.OfType<PivotGridField>().Where(i => i.Area == PivotArea.FilterArea).ToArray())
            {
                if (!IsRelevantField(field, listView))
                {
                    pivotGridControl.Fields.Remove(field);
                }
            }

            pivotGridControl.EndUpdate();
        }

        /// <summary>
        /// Returns false for a null field name, for "Id", when the view has no type info or when no
        /// member is found. For example, an int member or a persistent reference to an
        /// ElrivioBaseObject subclass passes. An Image member fails because Image does not derive
        /// from ElrivioBaseObject.
        /// </summary>
        public static bool IsRelevantField(PivotGridField field, ListView listView)
        {
            if (field.FieldName != null && field.FieldName != "Id" && listView.ObjectTypeInfo != null)
            {
                var member = listView.ObjectTypeInfo.FindMember(field.FieldName);
                // Collection members and members that are neither persistent nor aliased cannot be
                // pivoted, so they fall through to the final false.
                if (member != null && !member.IsList && (member.IsPersistent || member.IsAliased))
                {
                    // Value types and strings are always relevant; other reference types must
                    // derive from ElrivioBaseObject and must not match any type in IrrelevantFields.
                    if (!(member.MemberType.IsValueType || member.MemberType == typeof(string)))
                    {
                        if (!typeof(ElrivioBaseObject).IsAssignableFrom(member.MemberType))
                        {
                            // Reference types from outside the business object hierarchy are
                            // rejected before the IrrelevantFields list is consulted.
                            return false;
                        }
                        foreach (var type in IrrelevantFields)
                        {
                            if (type.IsAssignableFrom(member.MemberType))
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ends with RemoveAllIrrelevantFields, so the filter area first receives every unplaced
        /// field and is then pruned. The pruning runs after EndUpdate and opens its own update
        /// batch.
        /// </summary>
        public static void AddAllRelevantFields(PivotGridControl pivotGridControl, ListView listView)
        {
            pivotGridControl.BeginUpdate();

            // Copied to a list because entries are removed from it below.
            var currentFields = pivotGridControl.GetFieldList().ToList();
            //Removing references from fields list
            var refenceFields = currentFields.ToArray();
            // The loop walks a copy, so currentFields can shrink while it runs. For example, with
            // "Customer" and "Customer.Name" both listed, "Customer" is dropped and only the leaf
            // path is added.
            foreach (var item in refenceFields)
            {
                string referenceFieldName = $"{item}.";
                if (currentFields.Any(x => x.StartsWith(referenceFieldName)))
                    currentFields.Remove(item);
            }

            // Area snapshots are taken once; new fields only go to the filter area, and the same
            // name never appears twice in the field list.
            var datafields = pivotGridControl.GetFieldsByArea(PivotArea.DataArea);
            var columnfields = pivotGridControl.GetFieldsByArea(PivotArea.ColumnArea);
            var filterfields = pivotGridControl.GetFieldsByArea(PivotArea.FilterArea);
            var rowfields = pivotGridControl.GetFieldsByArea(PivotArea.RowArea);


            foreach (var fieldName in currentFields)
            {
                // A name is skipped if a field with that FieldName is already in any of the four
                // areas, so repeated calls add no duplicates.
                if (datafields.FirstOrDefault(x => x.FieldName == fieldName) == null && columnfields.FirstOrDefault(x => x.FieldName == fieldName) == null && filterfields.FirstOrDefault(x => x.FieldName == fieldName) == null && rowfields.FirstOrDefault(x => x.FieldName == fieldName) == null)
                {
                    // New fields always start in the filter area, where the user can drag them
                    // from.
                    var field = pivotGridControl.Fields.Add(fieldName, PivotArea.FilterArea);
                    SetPivotFieldCaptionFromModel(field, listView);
                }
            }

            pivotGridControl.EndUpdate();

            RemoveAllIrrelevantFields(pivotGridControl, listView);
        }

        /// <summary>
        /// Empties the filter area and drops orphan fields, then re-adds the sorted fields to the
        /// filter area, all inside one update batch. The list of names that EnsureMandatoryFields
        /// returns is ignored here.
        /// </summary>
        public static void ClearFilterArea(PivotGridControl pivotGridControl, IModelListView listViewModel)
        {
            pivotGridControl.BeginUpdate();
            foreach (var field in pivotGridControl.Fields.OfType<PivotGridField>().Where(i => i.Area == PivotArea.FilterArea).ToArray())
            {
                pivotGridControl.Fields.Remove(field);
            }

            //Clearing orphan fields
            ClearFieldsWithNoArea(pivotGridControl);

            EnsureMandatoryFields(pivotGridControl, listViewModel);
            pivotGridControl.EndUpdate();
        }

        /// <summary>
        /// Removes every field whose AreaIndex is -1, meaning it has no position in any area.
        /// </summary>
        private static void ClearFieldsWithNoArea(PivotGridControl pivotGridControl)
        {
            foreach (var field in pivotGridControl.Fields.OfType<PivotGridField>().Where(i => i.AreaIndex == -1).ToArray())
            {
                pivotGridControl.Fields.Remove(field);
            }
        }

        /// <summary>
        /// For each sorting entry with no field of that name in the filter area, any same-named
        /// data, row or column field is removed and a new filter-area field is added. The range
        /// control property instead goes to the column area, unless it is already in the column or
        /// filter area. Returns the sorted names first, then the range property.
        /// </summary>
        public static List<string> EnsureMandatoryFields(PivotGridControl pivotGridControl, IModelListView listViewModel)
        {
            var currentFields = pivotGridControl.GetFieldList();
            var datafields = pivotGridControl.GetFieldsByArea(PivotArea.DataArea);
            var columnfields = pivotGridControl.GetFieldsByArea(PivotArea.ColumnArea);
            var filterfields = pivotGridControl.GetFieldsByArea(PivotArea.FilterArea);
            var rowfields = pivotGridControl.GetFieldsByArea(PivotArea.RowArea);

            List<string> result = new List<string>();
            foreach (var sortItem in listViewModel.Sorting)
            {
                // The area lists are snapshots taken before any change, so fields added by earlier
                // passes of this loop are not seen here.
                var sortedFilterArea = filterfields.FirstOrDefault(x => x.FieldName == sortItem.PropertyName);
                if (sortedFilterArea == null)
                {
                    var falseDataArea = datafields.FirstOrDefault(x => x.FieldName == sortItem.PropertyName);
                    if (falseDataArea != null)
                    {
                        pivotGridControl.Fields.Remove(falseDataArea);
                    }

                    var falseRowArea = rowfields.FirstOrDefault(x => x.FieldName == sortItem.PropertyName);
                    if (falseRowArea != null)
                    {
                        pivotGridControl.Fields.Remove(falseRowArea);
                    }

                    var falseColumnArea = columnfields.FirstOrDefault(x => x.FieldName == sortItem.PropertyName);
                    if (falseColumnArea != null)
                    {
                        pivotGridControl.Fields.Remove(falseColumnArea);
                    }

                    pivotGridControl.Fields.Add(sortItem.PropertyName, PivotArea.FilterArea);
                    
                }
                else if (sortedFilterArea.AreaIndex == -1)
                {
                    // A filter-area field with no position is replaced by a fresh one. It is
                    // removed before the add, so only one field of that name stays in the filter
                    // area.
                    pivotGridControl.Fields.Remove(sortedFilterArea);
                    pivotGridControl.Fields.Add(sortItem.PropertyName, PivotArea.FilterArea);
                }

                // Recorded whichever branch ran, including when the field was already in the
                // filter area; MoveToFilterArea leaves every recorded name where it is.
                result.Add(sortItem.PropertyName);
            }

            if (listViewModel is IModelRangeControlModuleListView moduleListView)
            {
                var rangeModuleSettings = moduleListView.RangeControlModuleSettings;
                // The property pattern also rejects null settings, so a model without range
                // control settings adds nothing.
                if (rangeModuleSettings is { IsRangeControlModuleEnabled: true } && !string.IsNullOrWhiteSpace(rangeModuleSettings.PropertyName))
                {
                    var sortedFilterArea = filterfields.FirstOrDefault(x => x.FieldName == rangeModuleSettings.PropertyName);
                    if (sortedFilterArea == null)
                    {
                        
                        var falseDataArea = datafields.FirstOrDefault(x => x.FieldName == rangeModuleSettings.PropertyName);
                        if (falseDataArea != null)
                        {
                            pivotGridControl.Fields.Remove(falseDataArea);
                        }

                        var falseRowArea = rowfields.FirstOrDefault(x => x.FieldName == rangeModuleSettings.PropertyName);
                        if (falseRowArea != null)
                        {
                            pivotGridControl.Fields.Remove(falseRowArea);
                        }

                        // The range property belongs in the column area; unlike sorted fields, it
                        // is not moved to the filter area.
                        if (columnfields.FirstOrDefault(x => x.FieldName == rangeModuleSettings.PropertyName) == null)
                        {
                            pivotGridControl.Fields.Add(rangeModuleSettings.PropertyName, PivotArea.ColumnArea);
                        }
                    }
                    // Added even when the field was already in the filter area, so callers treat
                    // it as mandatory in every case.
                    result.Add(rangeModuleSettings.PropertyName);
                }
            }

            return result;
        }

        /// <summary>
        /// Does the same work on the model's column list instead of a pivot control: each sorted
        /// column with a negative Index, or with no column at all, gets the next index above the
        /// current highest. For example, with a highest index of 4, a sorted column at -1 gets 5
        /// and a sorted property with no column is added at 6.
        /// </summary>
        public static List<string> EnsureMandatoryFields(IModelListView listViewModel)
        {
            List<string> result = new List<string>();
            // Max over nullable indexes returns null when no column has an index, so counting then
            // starts at 0 and the first assigned index is 1.
            var count = listViewModel.Columns.Max(x => x.Index);
            int falseDataIndex = count ?? 0;
            foreach (var sortItem in listViewModel.Sorting)
            {
                var sortedDataArea = listViewModel.Columns.FirstOrDefault(x => x.PropertyName == sortItem.PropertyName);
                if (sortedDataArea != null)
                {
                    if (sortedDataArea.Index < 0)
                    {
                        sortedDataArea.Index = ++falseDataIndex;
                    }
                }
                else
                {
                    // The new node's id is the property name, and PropertyName is then set to the
                    // same value.
                    var sorteddataColumn = listViewModel.Columns.AddNode<IModelColumn>(sortItem.PropertyName);
                    sorteddataColumn.Index = ++falseDataIndex;
                    sorteddataColumn.PropertyName = sortItem.PropertyName;
                }
                result.Add(sortItem.PropertyName);
            }

            if (listViewModel is IModelRangeControlModuleListView moduleListView)
            {
                var rangeModuleSettings = moduleListView.RangeControlModuleSettings;
                if (rangeModuleSettings.IsRangeControlModuleEnabled && !string.IsNullOrWhiteSpace(rangeModuleSettings.PropertyName))
                {
                    // Unlike sorted properties, the range property only gets an index if its
                    // column already exists; no column is created for it.
                    var sortedDataArea = listViewModel.Columns.FirstOrDefault(x => x.PropertyName == rangeModuleSettings.PropertyName);
                    if (sortedDataArea != null)
                    {
                        if (sortedDataArea.Index < 0)
                        {
                            sortedDataArea.Index = ++falseDataIndex;
                        }
                    }
                    result.Add(rangeModuleSettings.PropertyName);
                }
            }

            return result;
        }



        /// <summary>
        /// Snapshots of the data, column and row fields are taken before EnsureMandatoryFields
        /// changes the areas. Every field in those snapshots whose name is not mandatory is then
        /// moved to the filter area.
        /// </summary>
        public static void MoveToFilterArea(PivotGridControl pivotGridControl, IModelListView listViewModel)
        {
            ElrivioArgumentException.ThrowIfNull(listViewModel, nameof(listViewModel));
            ElrivioArgumentException.ThrowIfNull(pivotGridControl, nameof(pivotGridControl));
            pivotGridControl.BeginUpdate();

            var dataareafields = pivotGridControl.GetFieldsByArea(PivotArea.DataArea);
            var columnfields = pivotGridControl.GetFieldsByArea(PivotArea.ColumnArea);
            var rowfields = pivotGridControl.GetFieldsByArea(PivotArea.RowArea);

            var mandatoryFields = EnsureMandatoryFields(pivotGridControl, listViewModel);

            foreach (var item in dataareafields.Union(columnfields).Union(rowfields).Distinct())
            {
                if (!mandatoryFields.Contains(item.FieldName))
                {
                    item.Area = PivotArea.FilterArea;
                    // ClearFieldsWithNoArea runs next and removes fields whose AreaIndex is -1, so
                    // moved fields are made visible to give them a position in the filter area.
                    item.Visible = true;
                }
            }

            //Clearing orphan fields
            ClearFieldsWithNoArea(pivotGridControl);

            pivotGridControl.EndUpdate();
        }

        /// <summary>
        /// Maps a pivot field name, possibly a dotted path, to the application model member that
        /// carries its display settings. For example, if the type info finds "Customer.Name" as a
        /// whole, the model class of Customer's type is looked up and its "Name" member is
        /// returned. Otherwise the path is walked segment by segment, and null is returned at the
        /// first segment that is not found.
        /// </summary>
        private static IModelMember FindMember(string fieldName, IModelListView listViewModel,
            Dictionary<Type, IModelClass> cache)
        {
            IModelClass classModel = GetModelClass(listViewModel.ModelClass.TypeInfo.Type, listViewModel.Application.BOModel, cache);
            var member = classModel.TypeInfo.FindMember(fieldName);

            if (member == null)
            {
                while (fieldName.Contains('.'))
                {
                    var innerFieldName = fieldName.Substring(0, fieldName.IndexOf('.'));
                    fieldName = fieldName.Substring(innerFieldName.Length + 1);
                    member = classModel.TypeInfo.FindMember(innerFieldName);
                    if (member == null)
                    {
                        return null;
                    }

                    if (member.IsList)
                    {
                        // A collection segment switches to the model class of its element type, so
                        // later segments are looked up on the items.
                        classModel = GetModelClass(member.ListElementTypeInfo.Type, listViewModel.Application.BOModel, cache);
                    }
                    else
                    {
                        classModel = GetModelClass(member.Owner.Type, listViewModel.Application.BOModel, cache);
                    }
                }
            }
            else if (fieldName.Contains('.'))
            {
                classModel = GetModelClass(member.LastMember.Owner.Type, listViewModel.Application.BOModel, cache);
            }

            if (member != null && classModel != null)
            { 
                // Only the part after the last dot is looked up on the resolved class model.
                string memberName = fieldName;
                if (fieldName.Contains('.'))
                {
                    memberName = fieldName.Substring(fieldName.LastIndexOf('.') + 1);
                }

                return classModel.FindMember(memberName);
            }

            return null;
        }

        /// <summary>
        /// Scans BOModel once per type and stores the result in the caller's dictionary, including
        /// a null result, so a type that has no model class is not scanned for again.
        /// </summary>
        private static IModelClass GetModelClass(Type type, IModelBOModel modelBO, Dictionary<Type, IModelClass> cache)
        {
            IModelClass classEntry = null;
            if (cache.TryGetValue(type, out var value))
            {
                classEntry = value;
            }
            else
            {
                classEntry = modelBO.FirstOrDefault(x => x.TypeInfo.Type == type);
                cache[type] = classEntry;
            }

            return classEntry;
        }

        /// <summary>
        /// Does nothing for a null field or model, or when no member is found. It rewrites the
        /// field only when the cell or value format differs from the member's DisplayFormat, and
        /// then sets all five of the field's formats to that string as Custom formats.
        /// </summary>
        public static void SetPivotGridFieldFormat(PivotGridField field, IModelListView listViewModel,
            Dictionary<Type, IModelClass> cache)
        {
            if (field != null && listViewModel != null)
            {
                var member = FindMember(field.FieldName, listViewModel, cache);
                if (member != null && (field.CellFormat.FormatString != member.DisplayFormat || field.ValueFormat.FormatString != member.DisplayFormat))
                {
                        field.TotalValueFormat.FormatString = member.DisplayFormat;
                        field.TotalValueFormat.FormatType = FormatType.Custom;
                        field.TotalCellFormat.FormatString = member.DisplayFormat;
                        field.TotalCellFormat.FormatType = FormatType.Custom;
                        field.CellFormat.FormatString = member.DisplayFormat;
                        field.CellFormat.FormatType = FormatType.Custom;
                        field.ValueFormat.FormatString = member.DisplayFormat;
                        field.ValueFormat.FormatType = FormatType.Custom;
                        field.GrandTotalCellFormat.FormatString = member.DisplayFormat;
                        field.GrandTotalCellFormat.FormatType = FormatType.Custom;

                        //Set empty value
                        if (field.DataType.IsNumericType())
                        {
                            // Empty numeric cells show a formatted zero; for example, a
                            // DisplayFormat of "{0:N2}" gives "0.00".
                            field.EmptyValueText = string.Format(member.DisplayFormat, 0);
                            field.EmptyCellText = string.Format(member.DisplayFormat, 0);
                        }
                }
            }
        }

        /// <summary>
        /// Prefers a caption stored in the pivot settings XML of the view model. If there is none,
        /// or the caption is only the field name split at capitals, a translation of the full path
        /// is used instead.
        /// </summary>
        public static void SetPivotFieldCaptionFromModel(PivotGridField field, ListView listView)
        {
            string caption = field.Caption;
            if (listView.ObjectTypeInfo != null)
            {
                if (listView.Model is IModelPivotListView { PivotSettings: { Settings: not null } } modelPivotListView)
                {
                    var pivotfieldsettings = modelPivotListView.PivotSettings.Settings;
                    // The closing tag in the key makes the match exact, so "Customer" does not
                    // match the entry for "Customer.Name".
                    var searchKey = "<property name=\"FieldName\">" + field.FieldName + "</property>";
                    var idx = pivotfieldsettings.IndexOf(searchKey);
                    if (idx > 0)
                    {
                        var openCaption = "<property name=\"Caption\">";
                        var closeCaption = "</property>";
                        // The caption is the first Caption property after the matched FieldName
                        // entry, and it is taken only if it ends with a closing tag.
                        var idxCaptionStart = pivotfieldsettings.IndexOf(openCaption, idx + searchKey.Length);
                        if (idxCaptionStart > idx)
                        {
                            var idxCaptionEnds = pivotfieldsettings.IndexOf(closeCaption, idxCaptionStart + openCaption.Length);
                            if (idxCaptionEnds > idxCaptionStart)
                            {
                                caption = pivotfieldsettings.Substring(idxCaptionStart + openCaption.Length, idxCaptionEnds - (idxCaptionStart + openCaption.Length));
                            }
                        }
                    }
                }
            }

            // Replace removes a space that follows a dot, so a dotted path keeps its dots together
            // when compared with the caption.
            var splitByUpperCaseLetters = field.FieldName.SplitByUpperCaseLetters().Replace(". ", ".");
            // A translation is looked up only when no caption was found or the caption is
            // just the field name split at capitals, e.g. "OrderDate" shown as "Order Date"; a
            // caption the user set by hand is kept.
            if (string.IsNullOrWhiteSpace(caption) || (splitByUpperCaseLetters == caption))
            {
               caption = GridViewLogic.FindTranslationForFullPath(listView.ObjectTypeInfo.Type, field.FieldName, VELTETOR.Enterprise.Xpo.XpoCache.Localization.LocalLanguageCode, true);
            }

            field.Caption = caption;
        }
    }
}
