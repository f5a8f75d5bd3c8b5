/*
 * Holds a caption and a path for a business object type, converting the given Type with
 * ToBusinessModelType when it is constructed.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Code.CustomProperties;

public class CustomSchemaPath
{
    public BusinessModelType ObjectType { get; }

    public string Path { get; }

    public string Caption { get; }

    public CustomSchemaPath(Type objectType, string caption, string path)
    {
        this.ObjectType = objectType.ToBusinessModelType();
        this.Path = path;
        this.Caption = caption;
    }
}
