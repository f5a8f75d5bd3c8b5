/*
 * Two-state interaction outcome; by declaration order, Success is 0 and Fail is 1.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;
public enum InteractionResult
{
    Success,
    Fail
}
