/*
 * Pairs an integer value with an integer position; as a struct, assigning it copies both.
 */
namespace VELTETOR.TaskServer;

public struct ValueSet
{
    public int TheValue { get; set; }
    public int Pos { get; set; }
}
