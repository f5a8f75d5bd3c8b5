/*
 * Walks a criteria tree using the DevExpress client visitor base, recording every property operand
 * and whether any JoinOperand appears. The public Visit clears that state first, so one instance
 * can be reused for several criteria.
 */
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace VELTETOR.Enterprise.Xpo.Data.Filtering
{
    public class ElrivioCriteriaVisitor : ClientCriteriaVisitorBase
    {
        private readonly List<OperandProperty> _properties = new List<OperandProperty>(5);
        private bool _hasFreeJoin;
        public CriteriaVisitorResult Visit(CriteriaOperator op)
        {
            _hasFreeJoin = false;
            _properties.Clear();
            // Accept dispatches to the overrides below, which fill the fields before the result
            // copies them.
            op.Accept(this);

            var result = new CriteriaVisitorResult
            {
                HasFreeJoin = _hasFreeJoin,
            };
            // The list is copied so that a later Visit call clearing the field does not change
            // this result.
            result.Properties.AddRange(_properties);
            return result;
        }

        protected override CriteriaOperator Visit(JoinOperand theOperand)
        {
            _hasFreeJoin = true;
            return base.Visit(theOperand);
        }

        protected override CriteriaOperator Visit(OperandProperty theOperand)
        {
            if (theOperand != null)
            {
                _properties.Add(theOperand);
            }
            return base.Visit(theOperand);
        }

        public static bool HasFreeJoin(CriteriaOperator op)
        {
            return (new ElrivioCriteriaVisitor()).Visit(op).HasFreeJoin;
        }

        public static bool HasReferenceToXpoObject(string filter)
        {
            // This is a plain substring test on the raw filter text, with no parsing.
            return filter.Contains("##XpoObject#");
        }
    }
}
