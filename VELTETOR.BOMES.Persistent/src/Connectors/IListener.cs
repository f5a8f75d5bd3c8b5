/*
 * Declares asynchronous subscribe and unsubscribe calls, each returning a bool result.
 */
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent.Connectors
{
    public interface IListener
    {
        Task<bool> SubscribeAsync();
        Task<bool> UnsubscribeAsync();
    }
}
