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
        public BusinessModelType? TargetType => null;


        public void UpdateByJsonObject(JsonObject jsonObject);

        public JsonObject ToJsonObject();
    }
}
