/*
 * Groups the scheduled custom properties of one schema with its business model type, key, Guid,
 * code and the criteria path to the schema Guid.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.BusinessModelling.CustomProperties {
    class ScheduledSchema {
        public List<ScheduledCustomProperty> CustomProperties { get; } = new List<ScheduledCustomProperty>(20);
        public VELTETOR.Enterprise.Xpo.BusinessModelType Type { get; set; }
        public CriteriaOperator PathToSchemaGuid { get; set; }
        public int Key { get; set; }
        public Guid Guid { get; set; }

        public string Code { get; set; }
    }
}
