/*
 * Measures how often the scheduler fires this job by counting hits in shared static state and
 * printing the average rate to the console. The stopwatch starts on its first read, so the rate is
 * hits divided by the seconds elapsed since the first execution.
 */
using Quartz;
using System.Diagnostics;

namespace VELTETOR.BOMES.TaskServer.Jobs
{
    public class TestJob : IJob
    {
        private static readonly object _lockObject = new object();
        private static readonly object _watchLockObject = new object();
        private static int _hitCount = 0;
        private static Stopwatch _stopwatch;

        public Task Execute(IJobExecutionContext context)
        {
            // Increase Hit Count by one.
            int hitCount = ++HitCount;
            int execCount = hitCount;

            // Calculate execCount per second.
            var runtime = StopwatchInstance.Elapsed;
            // execCount is an int and TotalSeconds is a double, so the division is done in
            // floating point; for example, 3 hits after 1.5 seconds prints 2.
            double execCountPerSecond = (execCount / runtime.TotalSeconds);
            Console.WriteLine($"AVG: {execCountPerSecond} hit/sec, STATS: {execCount}/{runtime}");

            return Task.CompletedTask;
        }

        public static Stopwatch StopwatchInstance
        {
            get
            {
                lock (_watchLockObject)
                {
                    // The stopwatch is created and started lazily under its own lock, so
                    // concurrent first reads create only one stopwatch.
                    if(_stopwatch == null)
                    {
                        _stopwatch = new Stopwatch();
                        _stopwatch.Start();
                    }

                    return _stopwatch;
                }
            }
        }

        public static int HitCount
        {
            get
            {
                lock (_lockObject)
                {
                    return _hitCount;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    _hitCount = value;
                }
            }
        }
    }
}
