/*
 * Wraps an XAF view in a ViewTag, accepting only detail and list views; a null view raises
 * ArgumentException and any other view type raises InvalidOperationException naming its runtime
 * type.
 */
using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.Xaf.Code.Tags
{
    internal sealed class DefaultViewTagFactory : IViewTagFactory
    {
        public IViewTag CreateTag(View view)
        {
            ViewTag viewTag = null;
            if (view == null)
            {
                throw new ArgumentException("Argument 'view' cannot be null!");
            }
            // DetailView is tested before ListView, and each match goes to the ViewTag constructor
            // with the view in its typed form.
            if (view is DetailView detailView)
            {
                viewTag = new ViewTag(detailView);
            }
            else
            {
                if (view is ListView detailViewList)
                {
                    viewTag = new ViewTag(detailViewList);
                }
                else
                {
                    throw new InvalidOperationException($"View type '{view.GetType()}' is not supported");
                }
            }
            return viewTag;
        }
    }
}
