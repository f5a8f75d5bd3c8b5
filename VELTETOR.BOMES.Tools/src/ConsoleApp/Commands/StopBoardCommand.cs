/*
 * Sends the Stop command to the chosen board over MQTT.
 */
namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands;

public class StopBoardCommand : BaseBoardCommand
{
    public StopBoardCommand() : base("Stop")
    { }
}
