/*
 * Lets a node have its caption set from a given string.
 */
namespace VELTETOR.Enterprise.Xaf.Code.Globalization
{
    public interface INodeWithCaption
    {
        public void SetCaption(string caption);
    }
}
