/*
 * Carries the inputs of one bulk recalculation of a persistent type for
 * PersistentPropertyCalculator.RecalculatePersistentProperties, with names deduplicated in a set
 * and the batch size defaulting to 2000.
 */
using VELTETOR.Utils;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public class PersistentTypeRecalculationRequest
    {
        
        public Type ObjectType { get; }

        public HashSet<string> Properties { get; }

        public int BatchSize { get; set; }

        public bool AllProperties { get; set; }
        public PersistentTypeRecalculationRequest(Type objectType) : this(objectType, null) { }
        /// <summary>
        /// A null properties argument leaves the set empty; unless AllProperties is set, the bulk
        /// recalculation then throws for an empty collection.
        /// </summary>
        public PersistentTypeRecalculationRequest(Type objectType, IEnumerable<string> properties)
        {
            this.ObjectType = objectType;
            this.Properties = new HashSet<string>();
            this.BatchSize = 2000;

            if(properties is object)
            {
                Properties.AddRange(properties);
            }
        }
    }
}
