// Stands in for DevExpress.Data.Filtering.Helpers' DisplayCriteriaGenerator and IDisplayCriteriaGeneratorNamesSource,
// written from this project's callers: 027's grid shows its filter with the captions of the properties and the screen
// texts of the values the names source gives.
using System.Linq;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>Gives the caption of a property and the text a value of it shows on screen.</summary>
    public interface IDisplayCriteriaGeneratorNamesSource
    {
        string GetDisplayPropertyName(OperandProperty property);

        string GetValueScreenText(OperandProperty property, object value);
    }

    /// <summary>Rewrites a criteria for display: properties by their captions, values compared with them by their screen texts.</summary>
    public class DisplayCriteriaGenerator : ClientCriteriaVisitorBase
    {
        private readonly IDisplayCriteriaGeneratorNamesSource names;

        private DisplayCriteriaGenerator(IDisplayCriteriaGeneratorNamesSource names) { this.names = names; }

        public static CriteriaOperator Process(IDisplayCriteriaGeneratorNamesSource names, CriteriaOperator criteria) =>
            ReferenceEquals(criteria, null) ? null : new DisplayCriteriaGenerator(names).Process(criteria);

        private OperandValue Screen(CriteriaOperator property, CriteriaOperator operand) =>
            property is OperandProperty p && operand is OperandValue v && v.GetType() == typeof(OperandValue)
                ? new OperandValue(names.GetValueScreenText(p, v.Value))
                : null;

        protected override CriteriaOperator Visit(BinaryOperator theOperator)
        {
            var right = (CriteriaOperator)Screen(theOperator.LeftOperand, theOperator.RightOperand) ?? Process(theOperator.RightOperand);
            var left = (CriteriaOperator)Screen(theOperator.RightOperand, theOperator.LeftOperand) ?? Process(theOperator.LeftOperand);
            return new BinaryOperator(left, right, theOperator.OperatorType);
        }

        protected override CriteriaOperator Visit(InOperator theOperator) =>
            new InOperator(Process(theOperator.LeftOperand),
                new CriteriaOperatorCollection(theOperator.Operands.Select(o => (CriteriaOperator)Screen(theOperator.LeftOperand, o) ?? Process(o)).ToList()));

        protected override CriteriaOperator Visit(OperandProperty theOperand) =>
            new OperandProperty(names.GetDisplayPropertyName(theOperand) ?? theOperand.PropertyName);
    }
}
