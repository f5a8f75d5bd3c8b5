/*
 * Two property selectors, numbered by declaration order: Code is 0 and Name is 1.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Json;

public enum JsonProperty
{
    Code,
    Name,
}
