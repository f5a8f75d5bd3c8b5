/*
 * Checks a type name and an object id, then derives from them the object type, list view id,
 * numeric id and filter criteria for a diagram view, plus a string key that ToString also returns.
 */
using System;
using DevExpress.Data.Filtering;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Utils;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public class ViewFilterKey
{
    public string Id { get; }
    public CriteriaOperator Criteria { get; }
    public Type ObjectType { get; }
    public int ObjectId { get; }
    public string ViewId { get; }

    public ViewFilterKey(string typeName, object id)
    {
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(typeName, nameof(typeName));
        ElrivioArgumentException.ThrowIfNull(id, nameof(id));
        
        // Only the two board type names are accepted, each with its own diagram list view; any
        // other name throws.
        switch (typeName)
        {
            case nameof(MonitoringBoard):
                ObjectType = typeof(MonitoringBoard);
                ViewId = "ProcessingNode_ListView_Diagram_Board";
                break;
            case nameof(MonitoringBoardInstance):
                ObjectType = typeof(MonitoringBoardInstance);
                ViewId = "ProcessingNode_ListView_Diagram_Instance";
                break;
            default: throw new InvalidOperationException("Only MonitoringBoard or MonitoringBoardInstance is supported for TypeName! Value: " + typeName);
        }
        
        // An int is used as is; any other value is turned into a string and parsed, so "42" gives
        // 42 while "abc" throws.
        if (id is int objectId)
        {
            ObjectId = objectId;
        }
        else if (int.TryParse(id.ToString().TrimToEmptyString(), out objectId))
        {
            ObjectId = objectId;
        }
        else
        {
            throw new InvalidOperationException(
                $"Argument 'id' must be Int32 or a string that can be parsed to Int32! Value: {id}");
        }

        // The key uses the raw id, so typeName MonitoringBoard with id 42 ends in
        // _MonitoringBoard_42. For either type, the criteria compares the MonitoringBoard member
        // with ObjectId.
        Id = $"{DiagramExtensions.CriteriaKey}_{typeName}_{id}";
        Criteria = new BinaryOperator(nameof(ProcessingNode.MonitoringBoard), ObjectId);
    }

    public override string ToString() => Id;
}
