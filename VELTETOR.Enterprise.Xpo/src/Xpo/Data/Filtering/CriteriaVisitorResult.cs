/*
 * Carries what ElrivioCriteriaVisitor collects: whether a free join occurred, and each property
 * operand it met.
 */
using DevExpress.Data.Filtering;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xpo.Data.Filtering
{
    public class CriteriaVisitorResult
    {
        public bool HasFreeJoin { get; set; }

        public List<OperandProperty> Properties { get; } = new List<OperandProperty>(5);
    }
}
