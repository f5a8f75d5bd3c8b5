/*
 * Sends the Pause command to the chosen board over MQTT.
 */
namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands;

public class PauseBoardCommand : BaseBoardCommand
{
    public PauseBoardCommand() : base("Pause")
    {
    }
}
