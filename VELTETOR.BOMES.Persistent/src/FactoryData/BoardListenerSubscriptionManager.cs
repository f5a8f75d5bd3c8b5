/*
 * Retries subscribing listeners once a minute until each reports success. AddListener queues
 * listeners in a shared set, and Start creates a timer whose ticks snapshot that set under the
 * lock, await SubscribeAsync on each listener and remove those that return true. A listener that
 * throws is logged and stays queued for the next tick. When the set is empty, the tick calls Stop,
 * which disposes the timer so that Start can create a new one.
 */
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public class BoardListenerSubscriptionManager : IDisposable
{
    public HashSet<IListener> ListenersToSubscribe { get; } = new();

    private readonly object _lock = new();

    /// <summary>
    /// Holds 1 while a tick runs. Interlocked.Exchange makes any tick that finds it already at 1
    /// return, so a slow round is not overlapped by the next one.
    /// </summary>
    private int _ticking;

    private Timer? Timer { get; set; }

    public void AddListener(IListener listener)
    {
        lock (_lock)
        {
            ListenersToSubscribe.Add(listener);
        }   
    }
    public void Start()
    {
        // A second Start does nothing while a timer exists. The first attempt runs one minute
        // after the timer is created.
        if(Timer is null)
        {
            var dueTime    = TimeSpan.FromMinutes(1);
            var period     = TimeSpan.FromMinutes(1);
            Timer          = new Timer(callback: Timer_Tick, state: null, dueTime: dueTime, period: period);
        }
    }

    private async void Timer_Tick(object? state)
    {
        if (Interlocked.Exchange(ref _ticking, 1) == 1)
            return;
        try
        {
            if (ListenersToSubscribe.Count > 0)
            {
                IListener[]? toTry;

                lock (_lock)
                {
                     // The copy lets SubscribeAsync be awaited outside the lock, since C# does not
                     // allow await inside a lock statement.
                     toTry = ListenersToSubscribe.ToArray();
                }

                foreach (var v in toTry)
                {
                    bool subscribed;
                    try
                    {
                        subscribed = await v.SubscribeAsync();
                    }
                    catch (Exception ex)
                    {
                        ElrivioLogger.Get(typeof(BoardListenerSubscriptionManager)).LogError(ex, "Subscribing listener {Listener} failed!", v);
                        continue;
                    }
                    if (subscribed)
                    {
                        lock (_lock)
                        {
                            ListenersToSubscribe.Remove(v);
                        }
                    }
                }

                lock (_lock)
                {
                    if(ListenersToSubscribe.Count is 0)
                    {
                        Stop();
                    }
                }
            }
        }
        catch (Exception x)
        {
            ElrivioLogger.Get(typeof(BoardListenerSubscriptionManager)).LogError(x, "Listener subscription round failed!");
        }
        finally
        {
            Interlocked.Exchange(ref _ticking, 0);
        }
    }

    public void Stop()
    {
        Timer?.Dispose();
        Timer = null;
        // Listeners that are still queued are dropped, not retried.
        ListenersToSubscribe.Clear();
    }

    public void Dispose()
    {
        Stop();
        GC.SuppressFinalize(this);
    }
}
