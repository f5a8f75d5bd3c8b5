using DevExpress.ExpressApp;


namespace VELTETOR.Enterprise.Xaf.Code.Tags;

/// <summary>
/// CreateTag also stores the tag on the view, so call it once per view.
/// </summary>
public interface IViewTagFactory
{
    /// <summary>
    /// Generates a tag for the specified view.
    /// The tag is immediately stored on the view and returned.
    /// </summary>
    /// <param name="view"></param>
    /// <returns></returns>
    IViewTag CreateTag(View view);
}
