/*
 * Short-backed connection modes; the defined values are 0, 1 and 3, skipping 2.
 */
namespace VELTETOR.Ecdac;

public enum ConnectionMode : short
{
    None = 0,
    Started = 1,
    Activated = 3
}
