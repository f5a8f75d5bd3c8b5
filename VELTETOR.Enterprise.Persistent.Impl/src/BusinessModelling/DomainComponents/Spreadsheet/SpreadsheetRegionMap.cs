/*
 * Describes which worksheet regions feed which DataTable indexes, together with an optional
 * template resource name. The file also declares the attribute that links a data-set property to
 * its map property. Every constructor seeds one region bound to data table 0. ValidateRegions
 * rejects a map in which two regions share a DataTableIndex.
 */
using VELTETOR.Enterprise.BusinessModelling.DMS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents.Spreadsheet
{
    public class SpreadsheetRegionMap
    {
        public SpreadsheetRegionMap(int leftColumnIndex, int topRowIndex, int worksheetIndex)
        {
            // The region is built with zeros, and the initializer then sets its real anchor.
            // ColumnHeadersAreIncludedInRegion stays false, as set by the SpreadSheetRegion
            // constructor.
            var spreadsheetRegion = new SpreadSheetRegion(0, 0, 0)
            {
                WorksheetIndex = worksheetIndex,
                LeftColumnIndex = leftColumnIndex,
                TopRowIndex = topRowIndex,
                DataTableIndex = 0
            };
            SpreadsheetRegions.Add(spreadsheetRegion);
        }

        public SpreadsheetRegionMap() : this(0, 0, 0) { }

        List<SpreadSheetRegion> spreadsheetRegions;
        public List<SpreadSheetRegion> SpreadsheetRegions
        {
            get
            {
                if (spreadsheetRegions == null)
                {
                    spreadsheetRegions = new List<SpreadSheetRegion>();
                }
                return spreadsheetRegions;
            }
        }

        public string TemplateResourceName { get; set; }

        public static SpreadsheetRegionMap CreateDefaultMap()
        {
            // The indexed initializer replaces the region the parameterless constructor already
            // placed at index 0; it does not add a second one. The result has a single region at
            // column 0, row 0, worksheet 0, bound to table 0.
            return new SpreadsheetRegionMap() { TemplateResourceName = "", SpreadsheetRegions = { [0] = new SpreadSheetRegion(0, 0, 0) } };
        }

        public void ValidateRegions()
        {
            // Groups the regions by DataTableIndex and keeps any group with more than one region.
            // For example, regions with indexes 0, 1 and 1 give one clashing group, so the method
            // throws and reports index 1.
            var chain = this.SpreadsheetRegions.GroupBy(i => i.DataTableIndex).Where(i => i.Count() > 1).ToArray();
            if (chain.Length > 0)
            {
                throw new InvalidOperationException("SpreadsheetRegionMap obsahuje dva nebo více regionů mapovaných na jednu tabulku s indexem " + chain[0].First().DataTableIndex + ".");
            }
        }

    }
    /// <summary>
    /// Goes on the data-set property and names the property that holds its region map, as
    /// SpreadSheetDialog does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SpreadsheetRegionMapPropertyAttribute : Attribute
    {
        public string PropertyName { get; private set; }

        public SpreadsheetRegionMapPropertyAttribute(string propertyName)
        {
            this.PropertyName = propertyName;
        }
    }
}
