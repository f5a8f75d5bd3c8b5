// Stand-in for DevExpress DevExpress.DataAccess.ExpressionEditor (ICustomFunctionCategory), written from this project's callers only.
namespace DevExpress.DataAccess.ExpressionEditor
{
    /// <summary>A custom criteria function that names the category it is listed under in expression editors.</summary>
    public interface ICustomFunctionCategory
    {
        string FunctionCategory { get; }
    }
}
