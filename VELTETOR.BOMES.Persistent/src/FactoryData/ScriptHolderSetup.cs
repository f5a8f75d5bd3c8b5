/*
 * Maps a holder class to the stored function types its scripts may use. FunctionNode gets the
 * enum's default value and MqttListener gets StoredFunctionType.MqttListener.
 */
using System;
using System.Collections.Generic;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    public static class ScriptHolderSetup
    {
        static Dictionary<Type, StoredFunctionType[]> Types { get; } = new Dictionary<Type, StoredFunctionType[]>()
        {
            { typeof(FunctionNode), [default(StoredFunctionType)] },
            { typeof(MqttListener), [StoredFunctionType.MqttListener] },
        };

        public static StoredFunctionType[] GetAvailableStoredFunctionTypes(Type holderType)
        {
            // The lookup uses the exact type, so an unregistered class, a subclass of a registered
            // one, or an empty array throws. The stored array itself is returned, so changing it
            // changes the map.
            if (Types.TryGetValue(holderType, out var result) && result.Length > 0)
                return result;
            else
                throw new InvalidOperationException($"{holderType.FullName} does not have registered available StoredFunctionType!");
        }
    }
}
