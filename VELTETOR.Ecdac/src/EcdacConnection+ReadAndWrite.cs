/*
 * Holds the read loop's task, the file-download callback delegate and its native pointer, the
 * queue of pending writes, and the single write awaiting device confirmation.
 */
using VELTETOR.Ecdac.Internal;
using VELTETOR.Ecdac.Logging;
using System;

namespace VELTETOR.Ecdac;

public partial class EcdacConnection
{
    private Internal.ReadTask? ReadTask { get; set; }

    private FileCallbackFunc? FileCallbackFunc { get; set; }

    private IntPtr? FileCallbackFuncPtr { get; set; }

    private Queue<ValueToWrite> WriteBuffer { get; } = new(20);

    public TimeSpan DefaultWriteTimeout { get; set; } = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Holds at most one sent write; further queued writes are held back until a confirmation, an
    /// error result or a timeout clears it.
    /// </summary>
    private ValueToWrite? WaitingValue { get; set; } = null;
}
