/*
 * Sends the Start command to the chosen board over MQTT.
 */
namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands;

public class StartBoardCommand : BaseBoardCommand
{
    public StartBoardCommand() : base("Start")
    { }
}
