// Stands in for DevExpress.Xpo.Logger (DevExpress XPO logging transport), written from this project's callers.
using System;

namespace DevExpress.Xpo.Logger
{
    /// <summary>Kinds of messages the XPO stand-in reports to the log transport.</summary>
    public enum LogMessageType
    {
        DbCommand,
        LoggingEvent,
        Statement,
        SessionEvent,
        Exception,
        Text
    }

    /// <summary>One message sent to the registered transport.</summary>
    public class LogMessage
    {
        public LogMessage(LogMessageType messageType, string messageText)
        {
            MessageType = messageType;
            MessageText = messageText;
            Date = DateTime.Now;
        }

        public LogMessageType MessageType { get; set; }
        public string MessageText { get; set; }
        public DateTime Date { get; set; }

        public override string ToString() => $"{Date:O} {MessageType}: {MessageText}";
    }

    /// <summary>A log transport: receives the messages of sessions and data stores.</summary>
    public interface ILogger
    {
        int Count { get; }
        int LostMessageCount { get; }
        bool IsServerActive { get; }
        int Capacity { get; }
        void Log(LogMessage message);
        void Log(LogMessage[] messages);
        void ClearLog();
    }

    /// <summary>A transport that keeps the last <see cref="Capacity"/> messages.</summary>
    public class LoggerBase : ILogger
    {
        private readonly object sync = new object();
        private readonly System.Collections.Generic.Queue<LogMessage> messages = new System.Collections.Generic.Queue<LogMessage>();
        private int lostMessageCount;

        public LoggerBase(int capacity)
        {
            Capacity = capacity;
        }

        public int Capacity { get; }

        public int Count
        {
            get
            {
                lock (sync)
                {
                    return messages.Count;
                }
            }
        }

        public int LostMessageCount => lostMessageCount;

        public bool IsServerActive => true;

        public void Log(LogMessage message)
        {
            lock (sync)
            {
                messages.Enqueue(message);
                while (messages.Count > Capacity)
                {
                    messages.Dequeue();
                    lostMessageCount++;
                }
            }
        }

        public void Log(LogMessage[] messages)
        {
            foreach (var message in messages ?? new LogMessage[0])
            {
                Log(message);
            }
        }

        public void ClearLog()
        {
            lock (sync)
            {
                messages.Clear();
            }
        }

        /// <summary>The messages kept, oldest first.</summary>
        public LogMessage[] GetCompleteLog()
        {
            lock (sync)
            {
                return messages.ToArray();
            }
        }
    }

    /// <summary>Holds the process-wide transport; sessions and data stores report through it.</summary>
    public static class LogManager
    {
        private static ILogger transport;

        public static void SetTransport(ILogger logger)
        {
            transport = logger;
        }

        public static ILogger Transport => transport;

        /// <summary>Sends a message when a transport is registered; a failing transport never breaks the caller.</summary>
        public static void Log(LogMessageType type, string text)
        {
            var current = transport;
            if (current == null)
            {
                return;
            }

            try
            {
                current.Log(new LogMessage(type, text));
            }
            catch
            {
                // logging must not change the outcome of data operations
            }
        }
    }
}
