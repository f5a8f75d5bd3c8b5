/*
 * Holds one scheduled custom property: its id, code, data type, value expression, target criteria
 * and a flag for writing the last calculation date.
 */
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.BusinessModelling.CustomProperties {
    class ScheduledCustomProperty {
        public ScheduledCustomProperty(int id) {
            Id = id;
            // Derived from the id, so id 12 gives "P_12".
            XPViewName = $"P_{id}";
        }
        public string XPViewName { get; set; }

        public CustomPropertyDataType DataType { get; set; }

        public int Id { get;}
        public string Code { get; set; }

        public CriteriaOperator Expression { get; set; }
        public CriteriaOperator TargetCriteria { get; set; }

        public bool WriteLastCalculationDate { get; set; }
    }
}
