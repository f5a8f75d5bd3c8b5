using VELTETOR.Enterprise.Xpo;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IUserJsonSerializable : IElrivioObject, INamedObject
    {
        /// <summary>
        /// Provides the opportunity to extend the default model.
        /// </summary>
#if NETFRAMEWORK
        // .NET Framework has no default interface members: implementers supply it.
        BusinessModelType? TargetType { get; }
#else
        public BusinessModelType? TargetType => null;
#endif


        public void UpdateByJsonObject(JsonObject jsonObject);

        public JsonObject ToJsonObject();
    }
}
