/*
 * Sets whether a preceding value may fall inside the floating window or must come before it.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;
public enum PrecedingValueMode
{
    CanBeInsideFloatingWindow = 0,
    MustBeBeforeFloatingWindow = 1
}
