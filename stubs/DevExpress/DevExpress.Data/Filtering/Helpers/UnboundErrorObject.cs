// Stands in for DevExpress.Data.Filtering.Helpers.UnboundErrorObject, written from this project's callers: the value an
// unbound column shows when its expression cannot be computed, which 027's grid recognises to show the error.
namespace DevExpress.Data.Filtering.Helpers
{
    public sealed class UnboundErrorObject
    {
        private UnboundErrorObject()
        {
        }

        /// <summary>The one error value.</summary>
        public static UnboundErrorObject Value { get; } = new UnboundErrorObject();

        public override string ToString() => "#Err";
    }
}
