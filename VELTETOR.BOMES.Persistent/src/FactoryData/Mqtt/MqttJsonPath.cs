
/*
 * Represents a parsed dotted JSON path as a doubly linked chain of parts. AddItem appends a part
 * whose constructor links it under the previous last part, and the path keeps its first, last and
 * last array part at hand. Each part takes its FullPath, depth and InArray from its parent at
 * creation, so parts must be added in order from the root.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Mqtt;

public class MqttJsonPath
{
    public IReadOnlyList<MqttJsonPathItem> Items { get; }

    public string FullPath => LastPart?.FullPath;
    public MqttJsonPathItem FirstPart { get; private set; }
    public MqttJsonPathItem LastPart { get; private set; }
    public MqttJsonPathItem LastArrayPart { get; private set; }
        
    private readonly List<MqttJsonPathItem> _items = new List<MqttJsonPathItem>(5);

    public MqttJsonPath()
    {
        Items = _items;
    }

    public MqttJsonPathItem AddItem(string pathOriginal, string pathJson, 
        bool isArray, int? arrayIndex)
    {
        MqttJsonPathItem item = new MqttJsonPathItem(this, LastPart,
            pathOriginal, pathJson, isArray, arrayIndex);

        _items.Add(item);

        if (FirstPart == null)
            FirstPart = item;

        LastPart = item;

        // LastArrayPart is the deepest array part so far, indexed or not, and stays null for paths
        // without arrays.
        if (item.IsArray)
            LastArrayPart = item;

        return item;
    }

    public override string ToString()
    {
        return FullPath;
    }

    public MqttJsonPathItem FindItem(string startPath)
    {
        return FirstPart.FindItem(startPath);
    }
}

public class MqttJsonPathItem
{
    public string PathOriginal { get; }
    public string PathJson { get; }

    public bool IsArray { get; }
    public int? ArrayIndex { get; }

    public MqttJsonPathItem ParentPart { get; }
    public MqttJsonPathItem ChildPart { get; private set; }
    
    public MqttJsonArrayType InArray { get; }

    public MqttJsonPath Owner { get; }

    public string FullPath { get; }
    public int Level { get; }

    public MqttJsonPathItem(MqttJsonPath owner, MqttJsonPathItem parentPart, 
        string pathOriginal,
        string pathJson, bool isArray, 
        int? arrayIndex)
    {
        Owner = owner;
        PathOriginal = pathOriginal;
        PathJson = pathJson;
        IsArray = isArray;
        ArrayIndex = arrayIndex;
        ParentPart = parentPart;

        if (parentPart == null)
        {
            Level = 0;
            FullPath = pathOriginal;
            InArray = MqttJsonArrayType.None;
        }
        else
        {
            Level = parentPart.Level + 1;
            parentPart.ChildPart = this;
            FullPath = parentPart.FullPath + "." + pathOriginal;

            // InArray describes the arrays above this part, not the part itself. A child of 'a[]'
            // gets Array and a child of 'a[0]' gets IndexedArray. Mixing both kinds gives
            // MixedArrays, which then carries down to every deeper part. Example: in 'a[].b[2].c',
            // 'b[2]' is Array and 'c' is MixedArrays.
            if (parentPart.IsArray && parentPart.InArray != MqttJsonArrayType.MixedArrays)
            {
                if (parentPart.ArrayIndex != null)
                {
                    if (parentPart.InArray == MqttJsonArrayType.Array)
                        InArray = MqttJsonArrayType.MixedArrays;
                    else
                        InArray = MqttJsonArrayType.IndexedArray;
                }
                else
                {
                    if (parentPart.InArray == MqttJsonArrayType.IndexedArray)
                        InArray = MqttJsonArrayType.MixedArrays;
                    else
                        InArray = MqttJsonArrayType.Array;
                }
            }
            else
                InArray = parentPart.InArray;
        }
    }

    public override string ToString()
    {
        return PathOriginal;
    }

    /// <summary>
    /// Walks down through ChildPart from this part and returns the first part whose FullPath equals
    /// startPath, or null if none does.
    /// </summary>
    public MqttJsonPathItem FindItem(string startPath)
    {
        MqttJsonPathItem item = this;

        bool found = false;

        while (item != null && !found)
        {
            found = item.FullPath == startPath;
            if (!found)
                item = item.ChildPart;
        }

        return item;
    }    
}
