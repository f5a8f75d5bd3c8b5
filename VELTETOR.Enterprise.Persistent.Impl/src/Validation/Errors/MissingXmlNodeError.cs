namespace VELTETOR.Enterprise.Validation.Errors;
/// <summary>
/// Validation error for missing XML nodes.
/// </summary>
public class MissingXmlNodeError : ApplicationValidationError
{
    /// <summary>
    /// Target node name.
    /// </summary>
    /// <value>string</value>
    public string XmlNodeName { get; }
    /// <summary>
    /// Creates new MissingXmlNodeError instance.
    /// </summary>
    /// <param name="xmlNodeName">Target node name.</param>
    public MissingXmlNodeError(string xmlNodeName){
        // Only the node name is stored; PropertyName stays unset and fatality is left at its
        // default.
        XmlNodeName = xmlNodeName;
    }
    /// <summary>
    /// Returns plain text.
    /// </summary>
    /// <returns>Plain text.</returns>
    public override string ToPlainText()
    {
        return "XmlNode '" + XmlNodeName + "' not found.";
    }
}
