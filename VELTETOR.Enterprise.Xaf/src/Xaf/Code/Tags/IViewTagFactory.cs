using DevExpress.ExpressApp;


namespace VELTETOR.Enterprise.Xaf.Code.Tags;

/// <summary>
/// CreateTag only creates the tag; ViewTagManager stores it on the view and disposes it with the view.
/// </summary>
public interface IViewTagFactory
{
    /// <summary>
    /// Generates a tag for the specified view.
    /// The tag is returned, not stored on the view.
    /// </summary>
    /// <param name="view"></param>
    /// <returns></returns>
    IViewTag CreateTag(View view);
}
