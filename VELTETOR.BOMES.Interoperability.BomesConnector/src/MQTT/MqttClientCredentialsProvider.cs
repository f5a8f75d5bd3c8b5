/*
 * Holds a fixed username and password and gives them to the MQTTnet client on request, ignoring
 * the client options passed in.
 */
using MQTTnet;
using System.Text;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.MQTT;

internal sealed class MqttClientCredentialsProvider : IMqttClientCredentialsProvider
{
    public MqttClientCredentialsProvider(string username, string password)
    {
        Username = username;
        Password = password;
    }

    public string Username { get; }

    public string Password { get; }

    public byte[]? GetPassword(MqttClientOptions clientOptions)
    {
        // The password is encoded as UTF-8 again on each call, so a non-ASCII character becomes
        // several bytes.
        return Encoding.UTF8.GetBytes(Password);
    }

    public string? GetUserName(MqttClientOptions clientOptions)
    {
        return Username;
    }
}
