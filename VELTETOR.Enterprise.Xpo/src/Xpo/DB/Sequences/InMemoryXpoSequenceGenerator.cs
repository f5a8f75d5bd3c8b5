/*
 * Keeps named integer counters in a dictionary held in memory and hands out successive values, as
 * an ISequenceGenerator that needs no database. Every operation that touches a dictionary, except
 * the count check in the static Reset, locks one static object, so all instances, the static
 * Instance among them, serialize against each other. A sequence is created the first time
 * GetNextValue, SetValue or either Reset overload touches it, using the step, maximum and rotation
 * arguments of that call; later calls ignore those arguments. Clone and Load take and restore
 * snapshots of Instance's dictionary.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.DB.Sequences {

    public sealed class InMemoryXpoSequenceGenerator : ISequenceGenerator {

        /// <summary>
        /// Static, so it guards the dictionaries of every instance at once, not only the one
        /// belonging to Instance.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Clone, Load and the static Reset act only on this object's dictionary.
        /// </summary>
        internal static InMemoryXpoSequenceGenerator Instance { get; } = new InMemoryXpoSequenceGenerator();

        private Dictionary<string, InMemorySequence> Sequences { get; } = new Dictionary<string, InMemorySequence>();

        /// <summary>
        /// Returns the value after stepping; a new sequence starts at 0, so with the defaults calls
        /// yield 1, 2, 3 and so on. Example with MaxValue 3 and Step 1: calls return 1, 2, 3, then
        /// 3 + 1 exceeds 3, so with rotation the next call returns 1.
        /// </summary>
        public int GetNextValue(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true) {
            lock (_lock) {
                if (!Sequences.TryGetValue(sequenceName, out var sequence)) {
                    sequence = new InMemorySequence {
                        IsValueRotationEnabled = defaultRotate,
                        MaxValue = defaultMaxValue,
                        Step = defaultStep,
                        Value = 0
                    };
                    Sequences[sequenceName] = sequence;
                }

                // A value already above MaxValue can come from SetValue or from a sequence without
                // rotation stepping past the limit; without rotation it stays and is returned
                // again on every call.
                if (sequence.Value > sequence.MaxValue) {
                    if (sequence.IsValueRotationEnabled) {
                        // Rotation restarts at Step, not 0, which matches what the first call on a
                        // new sequence returns.
                        sequence.Value = sequence.Step;
                    }
                } else if (sequence.Value + sequence.Step > sequence.MaxValue) {
                    if (sequence.IsValueRotationEnabled) {
                        sequence.Value = sequence.Step;
                    } else {
                        // Without rotation the value steps past MaxValue once, e.g. 3 to 4 when
                        // MaxValue is 3; the first branch then holds it at 4.
                        sequence.Value += sequence.Step;
                    }
                } else {
                    sequence.Value += sequence.Step;
                }

                return sequence.Value;
            }
        }


        /// <summary>
        /// Completes synchronously; the cancellation token is not consulted.
        /// </summary>
        public Task SetValueAsync(string sequenceName, int value, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken)) {
            SetValue(sequenceName, value, defaultStep, defaultMaxValue, defaultRotate);
            return Task.CompletedTask;
        }

        public Task<int> GetNextValueAsync(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken)) {
            return Task.FromResult(GetNextValue(sequenceName, defaultStep, defaultMaxValue, defaultRotate));
        }

        /// <summary>
        /// Empties Instance's dictionary; when the count is already 0 the lock is never taken.
        /// </summary>
        public static void Reset() {
            if (Instance.Sequences.Count > 0) {
                lock (_lock) {
                    Instance.Sequences.Clear();
                }
            }
        }

        /// <summary>
        /// Overwrites the current value with no range check, so the next GetNextValue returns value
        /// + Step, or applies the MaxValue rules if value is at or past the limit.
        /// </summary>
        public void SetValue(string sequenceName, int value, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true) {
            lock (_lock) {
                if (!Sequences.TryGetValue(sequenceName, out var sequence)) {
                    sequence = new InMemorySequence {
                        IsValueRotationEnabled = defaultRotate,
                        MaxValue = defaultMaxValue,
                        Step = defaultStep,
                        Value = 0
                    };
                    Sequences[sequenceName] = sequence;
                }

                sequence.Value = value;
            }
        }

        /// <summary>
        /// Replaces Instance's contents with the entries of generator; an empty generator clears
        /// Instance through Reset.
        /// </summary>
        public static void Load(InMemoryXpoSequenceGenerator generator) {
            if (generator.Sequences.Count == 0) {
                Reset();
            } else {
                lock (_lock) {
                    Instance.Sequences.Clear();
                    Instance.Sequences.AddRange(generator.Sequences);
                }
            }
        }

        /// <summary>
        /// Builds a separate generator filled with Instance's entries while the lock is held, so
        /// Load can later put them back.
        /// </summary>
        public static InMemoryXpoSequenceGenerator Clone() {
            lock (_lock) {
                var result = new InMemoryXpoSequenceGenerator();
                result.Sequences.AddRange(Instance.Sequences);
                return result;
            }
        }

        /// <summary>
        /// Sets the value to 0, so the next GetNextValue returns Step in the usual case; the
        /// sequence is created first if it is absent.
        /// </summary>
        void ISequenceGenerator.Reset(string sequenceName, int defaultStep, int defaultMaxValue, bool defaultRotate) {
            lock (_lock) {
                if (!Sequences.TryGetValue(sequenceName, out var sequence)) {
                    sequence = new InMemorySequence {
                        IsValueRotationEnabled = defaultRotate,
                        MaxValue = defaultMaxValue,
                        Step = defaultStep,
                        Value = 0
                    };
                    Sequences[sequenceName] = sequence;
                }

                sequence.Value = 0;
            }
        }

        /// <summary>
        /// Does the same as Reset under the same lock and returns a task that has already
        /// completed.
        /// </summary>
        Task ISequenceGenerator.ResetAsync(string sequenceName, int defaultStep, int defaultMaxValue, bool defaultRotate, CancellationToken cancellationToken) {
            lock (_lock) {
                if (!Sequences.TryGetValue(sequenceName, out var sequence)) {
                    sequence = new InMemorySequence {
                        IsValueRotationEnabled = defaultRotate,
                        MaxValue = defaultMaxValue,
                        Step = defaultStep,
                        Value = 0
                    };
                    Sequences[sequenceName] = sequence;
                }

                sequence.Value = 0;
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Dictionary.Remove with an unknown name removes nothing and does not throw.
        /// </summary>
        public void Delete(string sequenceName) {
            lock (_lock) {
                Sequences.Remove(sequenceName);
            }
        }
        
        public Task DeleteAsync(string sequenceName, CancellationToken cancellationToken = default) {
            lock (_lock) {
                Sequences.Remove(sequenceName);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// State kept for one name; Step, MaxValue and IsValueRotationEnabled are set only when the
        /// call that created the entry runs.
        /// </summary>
        private class InMemorySequence {
            public int Value {
                get; set;
            }
            public int Step {
                get; set;
            }
            public int MaxValue {
                get; set;
            }
            public bool IsValueRotationEnabled {
                get; set;
            }
        }
    }
}
