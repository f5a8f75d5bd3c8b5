namespace VELTETOR.Enterprise.Validation.Errors;
/// <summary>
/// Validation error for missing JSON nodes.
/// </summary>
public class MissingJsonNodeError : ApplicationValidationError
{
    /// <summary>
    /// Target node name.
    /// </summary>
    /// <value>string</value>
    public string NodeName { get; }
    /// <summary>
    /// Creates new MissingJsonNodeError instance.
    /// </summary>
    /// <param name="jsonNodeName">Target node name.</param>
    public MissingJsonNodeError(string jsonNodeName){
        // The node name fills the message; PropertyName stays unset and the error is not marked
        // fatal.
        NodeName = jsonNodeName;
    }
    /// <summary>
    /// Returns plain text.
    /// </summary>
    /// <returns>Plain text.</returns>
    public override string ToPlainText()
    {
        return "JsonNode '" + NodeName + "' was not found.";
    }
}
