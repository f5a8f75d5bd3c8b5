/*
 * Times a run of named checkpoints and reports on them. A SmartWatch must be started first: Start
 * records the start checkpoint, and each later AddCheckpoint stamps the provider's current time,
 * stores the checkpoint in a list sorted by timestamp, makes it the last checkpoint and logs it.
 * Each SmartCheckpoint keeps a reference to its watch, so it can measure against the start, the
 * previous entry or any other checkpoint. GetFullOverview walks the sorted list to print lap,
 * running-average and from-start times. The extension methods keep one watch per name in a
 * session's metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise {
    public class SmartCheckpoint {
        public string Code { get; set; }
        public string Detail { get; set; }
        public SmartWatch SmartWatch { get; }
        public DateTime Timestamp { get; set; }

        internal SmartCheckpoint(SmartWatch smartWatch, DateTime timestamp , string code, string detail = null) {
            Code = code;
            Detail = detail;
            SmartWatch = smartWatch;
            Timestamp = timestamp;
        }

        /// <summary>
        /// Returns this timestamp minus the other checkpoint's timestamp; with the flag off, a
        /// later checkpoint gives a negative span instead of an exception.
        /// </summary>
        public TimeSpan GetTimeFrom(SmartCheckpoint checkpoint, bool throwExceptionWhenComparingCheckpointInFuture = true){
            VELTETOR.ElrivioArgumentException.ThrowIfNull(checkpoint, nameof(checkpoint));
            if (throwExceptionWhenComparingCheckpointInFuture && checkpoint.Timestamp > Timestamp) {
                throw new InvalidOperationException($"TimeSpan can be returned for checkpoints " +
                                                    $"taken earlier than this one: {this}");
            }
            return Timestamp.Subtract(checkpoint.Timestamp);
        }

        public TimeSpan GetTimeFromStart() {
            // Measures from the start checkpoint, which always exists once any checkpoint exists,
            // because AddCheckpoint refuses to run until Start has set FirstCheckpoint.
            return Timestamp.Subtract(SmartWatch.FirstCheckpoint.Timestamp);
        }

        public TimeSpan GetTimeFromPreviousCheckpoint() {
            // IndexOfKey gives -1 when the timestamp is absent and 0 for the first entry, and both
            // return TimeSpan.Zero; otherwise the entry just before this one in time order is
            // used.
            int index = this.SmartWatch.Checkpoints.IndexOfKey(Timestamp);
            if (index < 1)
                return TimeSpan.Zero;
            var prevCheckpoint = SmartWatch.Checkpoints.Values[index - 1];
            return Timestamp.Subtract(prevCheckpoint.Timestamp);
        }

        public override string ToString() {
            string detail = string.Empty;
            if (!string.IsNullOrWhiteSpace(Detail)) {
                detail = ": " + Detail;
            }

            // With a detail the text reads "Code [timestamp] - : detail"; without one it ends in
            // "- ".
            return $"{Code} [{Timestamp.ToString(SmartWatch.FullDateTimeFormat)}] - {detail}";
        }
    }


    public class SmartWatch {
        public string StartCheckpointCode { get; set; } = "🏁 START_CHECKPOINT 🏁";
        public string FullDateTimeFormat { get; set; } = "yyyy-MM-dd H:mm:ss.fff";
        /// <summary>
        /// Keyed by timestamp, so a checkpoint added at the same instant as an earlier one replaces
        /// it here, while LastCheckpoint still points to the new one.
        /// </summary>
        public SortedList<DateTime, SmartCheckpoint> Checkpoints { get; } = new();

        public SmartWatch(string watchName) {
            Name = watchName;
        }

        public SmartCheckpoint FirstCheckpoint { get; private set; }
        public SmartCheckpoint LastCheckpoint { get; private set; }
        public string Name { get; set; }
        public string StartCheckpointDetail { get; set; }
        public bool IsStarted { get; private set; }



        public SmartCheckpoint Start() {
            // IsStarted must be set before AddCheckpoint, which throws on an unstarted watch;
            // calling Start again adds a new start checkpoint and moves FirstCheckpoint to it.
            IsStarted = true;
           
            FirstCheckpoint = AddCheckpoint(StartCheckpointCode, StartCheckpointDetail);
            return FirstCheckpoint;
        }

        public TimeSpan GetTotalRecordedTime() {
            if (LastCheckpoint == null) {
                return TimeSpan.Zero;
            }
            // LastCheckpoint is set only together with or after FirstCheckpoint, so both are
            // present here; right after Start the result is zero.
            return LastCheckpoint.Timestamp.Subtract(FirstCheckpoint.Timestamp);
        }

        public TimeSpan GetElapsedTime() {
            if (FirstCheckpoint == null) {
                return TimeSpan.Zero;
            }
            // Unlike GetTotalRecordedTime, this measures up to the provider's current time rather
            // than up to the last checkpoint.
            return VELTETOR.Utils.DateTimeProvider.Now.Subtract(FirstCheckpoint.Timestamp);
        }

        /// <summary>
        /// Expects a started watch, because FirstCheckpoint and LastCheckpoint are read without
        /// null checks.
        /// </summary>
        public string GetFullOverview(bool withFloatingAverage = true) {
            StringBuilder stb = new StringBuilder();
            SmartCheckpoint prevCheckpoint = null;
            var totalTime = GetTotalRecordedTime();

            stb.AppendLine($"SmartWatch: {Name}");
            stb.AppendLine(new string('-', 40));
            stb.AppendLine($"Start: {FirstCheckpoint.Timestamp.ToString(this.FullDateTimeFormat)}");
            stb.AppendLine($"Stop:  {this.LastCheckpoint.Timestamp.ToString(FullDateTimeFormat)}");
            stb.AppendLine($"Total: {totalTime.ToString()}");
            // The overall average divides by the number of checkpoints, start included: 9 s in
            // total over 3 checkpoints prints 3 s.
            stb.AppendLine($"AVG:   {TimeSpanTostring(TimeSpan.FromTicks(totalTime.Ticks / this.Checkpoints.Count))}");
            stb.AppendLine();
            stb.Append("Lap".PadRight(10, ' '));
            if (withFloatingAverage) {
                stb.Append("Avg.".PadRight(10, ' '));
            }
            stb.Append("Total".PadRight(10, ' '));
            stb.Append("Checkpoint".PadRight(10, ' '));
            stb.AppendLine();
            stb.AppendLine(new string('-', 40));

            var id = 1;
            TimeSpan sumOfLaps = TimeSpan.Zero;

            foreach (var checkpointKVP in this.Checkpoints) {
                
                string laptimeStr = "";
                TimeSpan laptime = TimeSpan.Zero;
                // The first row has no predecessor, so its lap column stays blank and adds nothing
                // to sumOfLaps.
                if (prevCheckpoint != null) {
                    laptime = checkpointKVP.Value.Timestamp.Subtract(prevCheckpoint.Timestamp);
                    sumOfLaps += laptime;
                    laptimeStr = TimeSpanTostring(laptime);
                }
                laptimeStr = laptimeStr.PadRight(10, ' ');
                TimeSpan fromStart = checkpointKVP.Value.Timestamp.Subtract(this.FirstCheckpoint.Timestamp);
           
                

                string fromStartStr = TimeSpanTostring(fromStart);
                fromStartStr = fromStartStr.PadRight(10, ' ');

                string floatingAverageStr = "";
                if (withFloatingAverage && id > 1) {
                    // Running average of the laps so far: with laps of 2 s and 4 s, row 3 shows 6
                    // s / 2 = 3 s.
                    TimeSpan avg = TimeSpan.FromTicks(sumOfLaps.Ticks / (id-1));
                    floatingAverageStr = TimeSpanTostring(avg);
                }
                floatingAverageStr = floatingAverageStr.PadRight(10, ' ');
                stb.AppendLine($"{laptimeStr}{floatingAverageStr}{fromStartStr} {checkpointKVP.Value.Code}");
         
                prevCheckpoint = checkpointKVP.Value;
                id++;
            }

            return stb.ToString();
        }

        /// <summary>
        /// Whole minutes are prefixed only above one minute, followed by the seconds component with
        /// milliseconds: 125.5 s gives "2.05.500" and 45 s gives "45.000".
        /// </summary>
        public string TimeSpanTostring(TimeSpan timespan) {
            var minutes = timespan.TotalMinutes;
            string s = "";
            if (minutes > 1) {
                s = ((int)minutes).ToString() + ".";
            }
            return s + timespan.ToString(@"ss\.fff");
        }

        public SmartCheckpoint AddCheckpoint(string code, string detail = null) {
            if (!IsStarted) {
                throw new InvalidOperationException("Checkpoint can not be added. SmartWatch is not started yet.");
            }
            DateTime now = VELTETOR.Utils.DateTimeProvider.Now;

            SmartCheckpoint checkpoint = new SmartCheckpoint(this, now , code, detail);

            this.Checkpoints[now] = checkpoint;
            LastCheckpoint = checkpoint;
            
            
            // Every checkpoint is also written as an information log entry in its ToString form.
            ElrivioLogger.Get(this).LogInformation(checkpoint.ToString());

            return checkpoint;
        }
        

        public static SmartWatch StartNew(string watchName) {
            var sw = new SmartWatch(watchName);
            sw.Start();
            return sw;
        }
    }

    public static class SmartWatchExtensions {

        /// <summary>
        /// One watch per name per session, stored in the session metadata. A missing watch is
        /// created and started immediately when createAndStartIfNotPresent is true.
        /// </summary>
        public static SmartWatch GetSmartWatch(this Enterprise.Xpo.IElrivioSession elrivioSession, string watchName, bool createAndStartIfNotPresent = true) {

            SmartWatch watch = null;
            // With the flag false and no stored watch, null is returned, and the AddCheckpoint
            // extension below then returns null as well.
            if (elrivioSession.TryGetMetadataValue<SmartWatch>(watchName, out var obj)) {
                watch = obj;
            } else if (createAndStartIfNotPresent) {
                watch = SmartWatch.StartNew(watchName);
                elrivioSession.SetMetadataValue(watchName, watch);
            }
            return watch;
        }

        /// <summary>
        /// Uses the default flag, so an unknown name creates and starts a new watch, whose elapsed
        /// time is then near zero.
        /// </summary>
        public static TimeSpan GetElapsedTime(this Enterprise.Xpo.IElrivioSession elrivioSession, string watchName) {
            return elrivioSession.GetSmartWatch(watchName).GetElapsedTime();
        }
        public static SmartCheckpoint AddCheckpoint(this Enterprise.Xpo.IElrivioSession elrivioSession, string code, string watchName, bool createAndStartIfWatchNotPresent = true) {
            return elrivioSession.GetSmartWatch(watchName, createAndStartIfWatchNotPresent)?.AddCheckpoint(code);
        }
    }
}
