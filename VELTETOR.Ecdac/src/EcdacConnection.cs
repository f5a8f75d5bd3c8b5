/*
 * Wraps one native connection handle. It keeps the IEC 104 links, change handlers, files to
 * download and pending writes for that connection, guarding the shared queues with a single lock.
 * StartCommunication must run before writes are accepted; it starts one long-running loop that
 * drains changes from the native poll, turns each into an EcdacChange, settles the write awaiting
 * confirmation and awaits every change handler. After draining, each pass sends at most one queued
 * write to an open channel and requests a due file download. The native library reports finished
 * downloads through DownloadFileEvent, which passes the data to that file's handlers.
 */
using VELTETOR.Ecdac.Internal;
using VELTETOR.Ecdac.Logging;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace VELTETOR.Ecdac;

public partial class EcdacConnection : IDisposable
{
    /// <summary>
    /// Raised on the read loop's thread for every M_CHS change; exceptions from subscribers are
    /// logged and do not stop the loop.
    /// </summary>
    public event EventHandler<ChannelStateEventArgs>? ChannelStateChanged;

    /// <summary>
    /// Set once in the constructor and passed to Add104Link and to every native change poll.
    /// </summary>
    public uint ConnectionHandle { get; }

    public HostAddress? LocalAddress { get; }

    public HostAddress? LocalAddress2 { get; internal init; }

    public bool LoggingEnabled { get; internal init; }

    public EndPointType ConnectionType { get; internal init; }

    /// <summary>
    /// Guards the Files and WriteBuffer queues, which both the read loop and the public methods
    /// touch, as well as link creation and deletion, handler registration, and starting and
    /// stopping the loop.
    /// </summary>
    private readonly object _lock = new();

    /// <summary>
    /// Internal, so connections are only created inside this assembly; the handle is stored as
    /// given, without checks.
    /// </summary>
    internal EcdacConnection(uint connectionHandle, HostAddress? localAddress = null)
    {
        LocalAddress = localAddress;
        ConnectionHandle = connectionHandle;
    }

    /// <summary>
    /// Pause after each pass once all pending changes are drained; each pass sends at most one
    /// queued write, so writes go out no faster than one per interval plus processing time.
    /// </summary>
    public TimeSpan ReadInterval { get; set; } = TimeSpan.FromMilliseconds(100);

    /// <summary>
    /// Keyed by handler id; the read loop awaits every handler in turn for each change.
    /// </summary>
    private ConcurrentDictionary<string, IEcdacChangeHandler> ChangeHandlers { get; } = new();

    /// <summary>
    /// Keyed by remote address, so each remote address has at most one link on this connection.
    /// </summary>
    private ConcurrentDictionary<HostAddress, IEC104Link> RegisteredLinks { get; } = new();

    /// <summary>
    /// Minimum gap between download requests for the same file, measured from its
    /// LastDownloadAttempt.
    /// </summary>
    public TimeSpan FileReadInterval { get; set; } = TimeSpan.FromSeconds(2);

    /// <summary>
    /// Rotated by the read loop; an entry leaves the queue only when the loop reaches it after all
    /// its handlers are gone.
    /// </summary>
    private Queue<FileToDownload> Files { get; } = new(20);

    /// <summary>
    /// Removes the handler registered under the id "Default".
    /// </summary>
    public void UnregisterFileToDownload(IEC104Device device, uint fileIOAddress, ushort fileName)
    {
        UnregisterFileToDownload("Default", device, fileIOAddress, fileName);
    }

    /// <summary>
    /// Finds the file by device reference, IO address and file name; an unknown file or handler id
    /// changes nothing. When no queued file has a handler left, the callback and its pointer are
    /// cleared, so the read loop passes a zero pointer and stops requesting downloads.
    /// </summary>
    public void UnregisterFileToDownload(string handlerId, IEC104Device device, uint fileIOAddress, ushort fileName)
    {
        lock (_lock)
        {
            var file = Files.FirstOrDefault(x => x.Device == device && x.FileIOAddress == fileIOAddress && x.FileName == fileName);
            file?.UnregisterHandler(handlerId);

            if (Files.Count == 0 || Files.All(x => !x.IsRegistered))
            {
                if (FileCallbackFunc != null)
                {
                    FileCallbackFunc = null;
                    FileCallbackFuncPtr = IntPtr.Zero;
                }
            }
        }
    }

    public void RegisterFileToDownload(IEC104Device device, uint fileIOAddress, ushort fileName, Action<EcdacFile> fileHandler)
    {
        // Uses the handler id "Default", so a second default registration for the same file is
        // ignored.
        RegisterFileToDownload("Default", device, fileIOAddress, fileName, fileHandler);
    }

    public void RegisterFileToDownload(string handlerId, IEC104Device device, uint fileIOAddress, ushort fileName, Action<EcdacFile> fileHandler)
    {
        // ActionFileHandler rejects a null delegate, so that check happens before the lock is
        // taken.
        RegisterFileToDownload(handlerId, device, fileIOAddress, fileName, new ActionFileHandler(fileHandler));
    }

    /// <summary>
    /// The first registration for a device, IO address and file name adds a queue entry; later ones
    /// reuse it. An existing handler id keeps its first handler and the new one is ignored. The
    /// first registration with no callback set also creates the callback delegate and its native
    /// pointer, which the read loop picks up on its next pass.
    /// </summary>
    public void RegisterFileToDownload(string handlerId, IEC104Device device, uint fileIOAddress, ushort fileName, IEcdacFileHandler fileHandler)
    {
        lock (_lock)
        {
            var file = Files.FirstOrDefault(x => x.Device == device && x.FileIOAddress == fileIOAddress && x.FileName == fileName);
            if (file == null)
            {
                file = new FileToDownload(device, fileIOAddress, fileName);
                Files.Enqueue(file);
            }

            if (!file.RegisteredFileHandlers.ContainsKey(handlerId))
            {
                file.RegisteredFileHandlers.TryAdd(handlerId, fileHandler);
            }

            if (FileCallbackFunc == null)
            {
                // Kept in a property so the delegate stays reachable while native code holds the
                // pointer made from it.
                FileCallbackFunc = DownloadFileEvent;
                FileCallbackFuncPtr = Marshal.GetFunctionPointerForDelegate(FileCallbackFunc);
            }
        }
    }

    /// <summary>
    /// Returns false both when the file is not queued and when the file is queued without this
    /// handler id.
    /// </summary>
    public bool IsFileDownloadHandlerRegistered(string handlerId, IEC104Device device, uint fileIOAddress, ushort fileName)
    {
        lock (_lock)
        {
            var file = Files.FirstOrDefault(x => x.Device == device && x.FileIOAddress == fileIOAddress && x.FileName == fileName);
            if (file != null)
            {
                return file.RegisteredFileHandlers.ContainsKey(handlerId);
            }

            return false;
        }
    }

    /// <summary>
    /// Callback the native library calls through FileCallbackFuncPtr when a requested download
    /// ends; it copies the data into an EcdacFile and gives it to every handler of the matching
    /// queued file.
    /// </summary>
    private void DownloadFileEvent(IntPtr globalContext, IntPtr fileContext, uint unitHandle, ushort filename, uint ioAddress, bool ok, IntPtr fileData, uint fileSize)
    {
        if (EcdacClient.Logger != null)
        {
            // Failed downloads log at Error and successful ones at Trace.
            var level = ok ? LoggingLevel.Trace : LoggingLevel.Error;
            var msg = $"[FileCallback] {DateTime.Now:G} - filename: {filename}, ioAddress: {ioAddress}, filesize: {fileSize}, ok: {ok}";
            EcdacClient.Logger.Log(level, msg, this, null, LoggingSource.ELRIVIO);
        }

        // pokud nastala chyba, nemusim se pokouset cist velikost fileData - muzu to takovto prerusit
        if (!IEC104Link.Registered104DevicesByHandle.TryGetValue(unitHandle, out var device) || device == null)
        {
            // A callback for a unit handle that is no longer in the device registry is dropped
            // before fileData is touched.
            return;
        }

        // A failed download or a zero size both give an empty EcdacFile with IsEmpty set, and
        // fileData is then never read.
        var fileEmpty = !ok || fileSize == 0;

        var data = Array.Empty<byte>();
        if (!fileEmpty)
        {
            data = new byte[fileSize];
            // Copies fileSize bytes from the native buffer, so handlers receive a managed array of
            // their own.
            Marshal.Copy(fileData, data, 0, (int)fileSize);
        }

        var file = new EcdacFile(device, data)
        {
            FileName = filename,
            IoAddress = ioAddress,
            Size = fileSize,
            IsEmpty = fileEmpty
        };

        FileToDownload? downloadedFile = null;
        // Only the lookup is locked, so handlers run without holding _lock and a slow handler does
        // not block registration calls.
        lock (_lock)
        {
            downloadedFile = Files.FirstOrDefault(x => x.Device == device && x.FileName == filename && x.FileIOAddress == ioAddress);
        }

        // A file whose handlers were all removed after its download was requested has nothing
        // delivered.
        if (downloadedFile != null && downloadedFile.IsRegistered)
        {
            // Iterates over a snapshot, so registrations changing during delivery do not affect
            // this loop; if one handler throws, the error is logged and the remaining handlers
            // still run.
            foreach (var handler in downloadedFile.RegisteredFileHandlers.ToArray())
            {
                try
                {
                    handler.Value.HandleFile(file);
                }
                catch (Exception e)
                {
                    EcdacClient.Logger?.Log(LoggingLevel.Error, $"Error occured while handling downloaded file in {this}", this, e, LoggingSource.ELRIVIO);
                }
            }
        }
    }

    public IEC104Link? FindLink(string host, int port)
    {
        // The lookup relies on HostAddress equality, since it is the dictionary key.
        var addr = new HostAddress(host, port);
        return FindLink(addr);
    }

    public IEC104Link? FindLink(HostAddress hostAddress)
    {
        // Reads the concurrent dictionary without _lock, so a link added at the same moment may
        // not be seen yet.
        if (RegisteredLinks.TryGetValue(hostAddress, out var link))
        {
            return link;
        }

        return null;
    }

    public IEC104Link[] GetIEC104Links()
    {
        lock (_lock)
        {
            // Returns a snapshot array; links added or removed later do not change it.
            return RegisteredLinks.Values.ToArray();
        }
    }

    public int GetIEC104LinkCount()
    {
        return RegisteredLinks.Count;
    }

    public bool HasIEC104Link()
    {
        return !RegisteredLinks.IsEmpty;
    }

    public bool Delete104Link(IEC104Link link)
    {
        // Looks the link up by its RemoteAddress, so any registered link with the same address is
        // deleted.
        return Delete104Link(link.RemoteAddress);
    }

    public bool Delete104Link(HostAddress remoteAddress)
    {
        lock (_lock)
        {
            // An unknown address returns false without calling native code. The dictionary entry
            // is removed only if the native delete succeeds; a failed delete leaves the link
            // registered and returns false.
            if (RegisteredLinks.TryGetValue(remoteAddress, out var _link))
            {
                var success = NativeMethods.delete104Link(_link.LinkHandle);
                if (success)
                {
                    RegisteredLinks.TryRemove(remoteAddress, out _);
                }
                return success;
            }
        }

        return false;
    }

    public IEC104Link Add104Link(IEC104LinkOptions options, HostAddress remoteAddress, HostAddress? remoteAddress2 = null, bool throwExceptionIfAlreadyExists = false)
    {
        // Double-checked lookup: the lock-free read covers the common case where the link exists,
        // and the second read under _lock stops two concurrent callers from creating two native
        // links for one address.
        if (!RegisteredLinks.TryGetValue(remoteAddress, out var link))
        {
            lock (_lock)
            {
                // zkusim jeste jednou ziskat, abych zabranil race condition
                if (!RegisteredLinks.TryGetValue(remoteAddress, out link))
                {
                    var forceRebuildIec104Frames = true;

                    // Passes the timer and window settings T1, T2, T3, K and W from the options,
                    // together with the optional second remote address.
                    var linkHandle = NativeMethods.Add104Link(ConnectionHandle, remoteAddress.FullName, remoteAddress2?.FullName, forceRebuildIec104Frames, options.T1, options.T2, options.T3, options.K, options.W);
                    // A zero handle means the native add failed; this throws before anything is
                    // registered.
                    if (linkHandle == 0)
                    {
                        throw new InvalidOperationException($"IEC104Link could not be added! LocalAddress: {LocalAddress}, RemoteAddress: {remoteAddress}");
                    }

                    link = new IEC104Link(this, linkHandle, options, remoteAddress, remoteAddress2);
                    RegisteredLinks[remoteAddress] = link;

                    return link;
                }
            }
        }

        // The link already exists here, either from the first lookup or from a concurrent caller
        // that won the lock; it is returned unless the caller asked for an exception.
        if (throwExceptionIfAlreadyExists)
        {
            throw new InvalidOperationException($"IEC104 link with remote addres '{remoteAddress}' already exists!");
        }

        EcdacClient.Logger?.Log(LoggingLevel.Debug, $"IEC104 link (remoteAddress: {remoteAddress}) already exist", this, null, LoggingSource.ELRIVIO);

        return link;
    }

    public void RegisterChangeHandler(Func<EcdacChange, CancellationToken, Task> func)
    {
        // Uses the id "Default"; calling it twice throws because the id is already taken.
        RegisterChangeHandler("Default", func);
    }

    public void RegisterChangeHandler(string handlerId, Func<EcdacChange, CancellationToken, Task> func)
    {
        ElrivioArgumentException.ThrowIfNull(func);
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(handlerId);

        // Wraps the delegate so the read loop calls it with each change and the loop's
        // cancellation token.
        var handler = new FunctionEcdacChangeHandler(func);
        RegisterChangeHandler(handlerId, handler);
    }

    public void RegisterChangeHandler(IEcdacChangeHandler handler)
    {
        ElrivioArgumentException.ThrowIfNull(handler);
        // Uses the id "Default"; calling it twice throws because the id is already taken.
        RegisterChangeHandler("Default", handler);
    }

    public void RegisterChangeHandler(string handlerId, IEcdacChangeHandler handler)
    {
        ElrivioArgumentException.ThrowIfNull(handler);
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(handlerId);

        EcdacClient.Logger?.Log(LoggingLevel.Debug, $"Registering change handler(handlerId: {handlerId})", this, null, LoggingSource.ELRIVIO);

        // The check and the insert share _lock, so two concurrent registrations with one id cannot
        // both succeed; a duplicate throws instead of replacing the existing handler.
        lock (_lock)
        {
            if (ChangeHandlers.ContainsKey(handlerId))
            {
                throw new InvalidOperationException($"Change hadler with id '{handlerId}' already exists!");
            }

            ChangeHandlers[handlerId] = handler;
        }
    }

    public bool IsChangeHandlerRegistered(string handlerId)
    {
        // Read without the lock, so the answer can change right after it is returned.
        return ChangeHandlers.ContainsKey(handlerId);
    }

    public void RemoveChangeHandler(string handlerId = "Default", bool throwExceptionIfNotExists = false)
    {
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(handlerId);

        EcdacClient.Logger?.Log(LoggingLevel.Debug, $"Removing change handler(handlerId: {handlerId})", this, null, LoggingSource.ELRIVIO);

        lock (_lock)
        {
            // Removing an id that is not present does nothing, unless throwExceptionIfNotExists is
            // true.
            if (!ChangeHandlers.TryRemove(handlerId, out var _) && throwExceptionIfNotExists)
            {
                throw new InvalidOperationException($"Change handler with id '{handlerId}' does not exists!");
            }
        }
    }

    public int ChangeHandlersCount => ChangeHandlers.Count;

    /// <summary>
    /// Starts the read loop at most once per connection. The unlocked null check is a quick exit,
    /// and the second check inside _lock stops concurrent calls from starting two loops.
    /// </summary>
    public void StartCommunication()
    {
        // this should run only ONCE per connection
        if (ReadTask != null)
        {
            return;
        }

        lock (_lock)
        {
            if (ReadTask == null)
            {
                EcdacClient.Logger?.Log(LoggingLevel.Debug, $"Start communication -> {this}", this, null, LoggingSource.ELRIVIO);

                // LongRunning asks the scheduler for a dedicated thread for the loop.
                var factory = new TaskFactory(TaskCreationOptions.LongRunning, TaskContinuationOptions.None);
                ReadTask = new ReadTask();
                // The loop runs with the token of this ReadTask, which StopCommunication cancels.
                ReadTask.Task = factory.StartNew(() => CommunicateAsync(ReadTask.CancellationTokenSource.Token));
            }
        }
    }

    /// <summary>
    /// Removes only the queued writes; the write already sent and held in WaitingValue is left in
    /// place.
    /// </summary>
    public void ClearWriteBuffer()
    {
        lock (_lock)
        {
            WriteBuffer.Clear();
        }
    }

    public Task<WriteResult> EnqueueWriteAsync(IEC104Device device, uint ioAddress, ValueType type, float value, ValueFlag flags, DateTime? dateTime = null, TimeSpan? timeout = null)
    {
        // Sends the float's IEEE 754 bit pattern as the raw value, so 1.5f becomes 0x3FC00000;
        // GetValue turns it back into 1.5 for M_ME_FL changes.
        var intValue = BitConverter.ToUInt32(BitConverter.GetBytes(value));
        return EnqueueWriteAsync(device, ioAddress, type, intValue, flags, dateTime, timeout);
    }

    /// <summary>
    /// Needs StartCommunication first, because only the read loop takes writes off the queue. A
    /// timestamp with a year before 2000 is rejected, and a missing timeout falls back to
    /// DefaultWriteTimeout.
    /// </summary>
    public Task<WriteResult> EnqueueWriteAsync(IEC104Device device, uint ioAddress, ValueType type, uint value, ValueFlag flags, DateTime? dateTime = null, TimeSpan? timeout = null)
    {
        if (ReadTask == null)
        {
            throw new InvalidOperationException("Call 'StartCommunication' before writing!");
        }

        if (dateTime.HasValue)
        {
            if (dateTime.Value.Year < 2000)
            {
                throw new ArgumentException($"Argument 'datetime' must have Year >= 2000! Value: {dateTime}");
            }
        }

        timeout ??= DefaultWriteTimeout;

        var writeValue = new ValueToWrite(device, timeout.Value, dateTime)
        {
            IoAddress = ioAddress,
            Value = value,
            Type = type,
            Flags = flags
        };

        lock (_lock)
        {
            // A write that equals the in-flight write or any queued write in type, IO address,
            // device handle, raw value and flags completes at once as Duplicity and is not queued;
            // the timestamp is not compared. For example, writing 1 to the same address twice
            // before the first is confirmed returns Duplicity for the second.
            if (WaitingValue != null &&
              WaitingValue.Type == writeValue.Type &&
              WaitingValue.IoAddress == writeValue.IoAddress &&
              WaitingValue.Device.DeviceHandle == writeValue.Device.DeviceHandle &&
              WaitingValue.Value == writeValue.Value &&
              WaitingValue.Flags == writeValue.Flags ||
              WriteBuffer.Any(x => x.Type == writeValue.Type && x.IoAddress == writeValue.IoAddress && x.Device.DeviceHandle == writeValue.Device.DeviceHandle && x.Value == writeValue.Value && x.Flags == writeValue.Flags))
            {
                writeValue.Complete(WriteResult.Duplicity);
            }
            else
            {
                WriteBuffer.Enqueue(writeValue);
            }
        }

        // Completes when the read loop sets Confirmed, Error or Timeouted, or has already
        // completed with Duplicity.
        return writeValue.GetTaskToAwait();
    }

    /// <summary>
    /// Runs until cancelled. Each pass drains all changes, checks the in-flight write's timeout,
    /// sends at most one write, requests due downloads and then waits ReadInterval. An exception
    /// inside a pass is logged and the next pass starts. Cancellation ends the loop quietly, and
    /// any other exception that escapes ends it with an error log.
    /// </summary>
    private async Task CommunicateAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Reused buffers that the native poll fills for each change. change is one EcdacChange
            // object overwritten for every change, so a handler must copy any values it needs to
            // keep after returning.
            uint deviceHandle = 0, ioAddress = 0, value = 0;
            ushort type = 0, flags = 0;
            var change = new EcdacChange();
            var timeBytes = new byte[7];

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Read once per pass, so registering or unregistering files takes effect on the
                // next pass; a null or zero pointer turns off file handling.
                var fileCallback = FileCallbackFuncPtr ?? IntPtr.Zero;

                try
                {
                    // Returns true while a change was delivered, so the inner loop runs until the
                    // native side has nothing pending; cancellation is checked before each change.
                    while (NativeMethods.getChangeAndFileCallbacks(ConnectionHandle, ref deviceHandle, ref ioAddress, ref type, ref value, ref flags, timeBytes, fileCallback, fileCallback))
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // Changes for device handles missing from the registry reach no handler
                        // and are not used to confirm the pending write.
                        if (!IEC104Link.Registered104DevicesByHandle.TryGetValue(deviceHandle, out var device))
                        {
                            continue;
                        }

                        var now = DateTime.UtcNow;

                        change.Device = device;
                        change.Type = (ValueType)type;
                        change.IOAddress = ioAddress;
                        change.Value = GetValue(change.Type, value);
                        change.SetFlags((ValueFlag)flags);

                        // Type codes 1–13 are Digital and 45–122 are Analog; all others are
                        // System. For example, code 9 is Digital, 50 is Analog and 30 is System.
                        change.Category = ((ushort)change.Type >= 1 && (ushort)change.Type <= 13) ? ChangeCategory.Digital : ((ushort)change.Type >= 45 && (ushort)change.Type <= 122) ? ChangeCategory.Analog : ChangeCategory.System;
                        // Decoded only when TIME_FLAG is set, using the device's time zone;
                        // otherwise both timestamp fields are null.
                        change.TimestampUtc = change.Flags.HasFlag(ValueFlag.TIME_FLAG) ? GetDateTimeUTC(timeBytes, device.TimeZone) : null;
                        change.Timestamp = change.TimestampUtc?.ToLocalTime();
                        change.DateReceivedUtc = now;
                        change.DateReceived = now.ToLocalTime();

                        if (change.Type == ValueType.M_CHS)
                        {
                            // A raw value of 1 marks the channel Open, and any other value marks
                            // it Closed; the write and download steps below send only on an Open
                            // channel.
                            device.ChannelState = value == 1 ? ChannelState.Open : ChannelState.Closed;

                            try
                            {
                                ChannelStateChanged?.Invoke(this, new ChannelStateEventArgs(device, device.ChannelState, now.ToLocalTime(), now));
                                EcdacClient.Logger?.Log(LoggingLevel.Debug, $"Channel state changed - device: {deviceHandle}, state: {device.ChannelState}", this, null, LoggingSource.ELRIVIO);
                            }
                            catch (Exception e)
                            {
                                EcdacClient.Logger?.Log(LoggingLevel.Error, $"Error occured while invoking the ChannelStateChanged event in {this}", this, e, LoggingSource.ELRIVIO);
                            }
                        }

                        // un-acknowledge received value tamto zapisujicimu threadu
                        if (WaitingValue != null)
                        {
                            // Uses the first byte that BitConverter gives for flags, which is the
                            // low byte on little-endian machines, as the write result.
                            var writeResult = (WriteResultType)BitConverter.GetBytes(flags)[0];
                            switch (writeResult)
                            {
                                // message error
                                case WriteResultType.ERR:
                                case WriteResultType.WRONG_ADDR:
                                case WriteResultType.WRONG_CA:
                                    {
                                        // An error result completes the write only if the change
                                        // matches it by device, type and value; the IO address is
                                        // not compared. The raw written value is compared with the
                                        // decoded value of the change.
                                        if (WaitingValue.Device == change.Device && WaitingValue.Type == change.Type && WaitingValue.Value == change.Value)
                                        {
                                            EcdacClient.Logger?.Log(LoggingLevel.Error, $"Write -> ERROR | error result from device | Result: {writeResult} ({((byte)writeResult)}) | {WaitingValue}", this, null, LoggingSource.ELRIVIO);

                                            WaitingValue.Complete(WriteResult.Error);
                                            WaitingValue = null;
                                        }
                                        break;
                                    }
                                case WriteResultType.TERM:
                                case WriteResultType.CONF:
                                    {
                                        // Any change that carries TERM or CONF completes the
                                        // in-flight write as Confirmed, without comparing it to
                                        // the change.
                                        EcdacClient.Logger?.Log(LoggingLevel.Info, $"Write -> OK | confirmed from device | Result: {writeResult} ({((byte)writeResult)}) | {WaitingValue}", this, null, LoggingSource.ELRIVIO);

                                        WaitingValue.Complete(WriteResult.Confirmed);
                                        WaitingValue = null;
                                        break;
                                    }
                                default:
                                    {
                                        // pokud nepřišla žádná odpověď za požadovaný timeout, odblokuju zapisující vlákno
                                        if (now.ToLocalTime() - WaitingValue.DateInsert > WaitingValue.Timeout)
                                        {
                                            EcdacClient.Logger?.Log(LoggingLevel.Error, $"Write -> ERROR | timeouted -> no confirmation from device | {WaitingValue}", this, null, LoggingSource.ELRIVIO);

                                            WaitingValue.Complete(WriteResult.Timeouted);
                                            WaitingValue = null;
                                        }
                                        break;
                                    }
                            }
                        }

                        // Handlers are awaited one after another, so a slow handler delays later
                        // handlers and the next poll. If a handler throws, the rest of the pass,
                        // including writes and downloads, is skipped; the error is logged and a
                        // new pass begins.
                        if (!ChangeHandlers.IsEmpty)
                        {
                            foreach (var handler in ChangeHandlers.Values)
                            {
                                await handler.HandleAsync(change, cancellationToken);
                            }
                        }
                    }

                    // The in-flight write also times out when no change arrives at all.
                    if (WaitingValue != null && DateTime.Now - WaitingValue.DateInsert > WaitingValue.Timeout)
                    {
                        // Covers passes with no changes at all, where the default branch above
                        // never runs.
                        EcdacClient.Logger?.Log(LoggingLevel.Error, $"Write -> ERROR | timeouted -> no confirmation from device | {WaitingValue}", this, null, LoggingSource.ELRIVIO);

                        WaitingValue.Complete(WriteResult.Timeouted);
                        WaitingValue = null;
                    }

                    // zapisu dalsi value z fronty
                    // pokud je nejaka hodnota v rade na zapis
                    // Under _lock like EnqueueWriteAsync, which enumerates WriteBuffer meanwhile.
                    lock (_lock)
                    if (WaitingValue == null && WriteBuffer.Count > 0)
                    {
                        // Only the head of the queue is considered, so a write to a closed channel
                        // holds back every write behind it until its channel opens or it times
                        // out.
                        if (WriteBuffer.TryPeek(out var writeValue) && writeValue != null)
                        {
                            var isChannelReady = writeValue.Device.ChannelState == ChannelState.Open;
                            if (isChannelReady)
                            {
                                writeValue = WriteBuffer.Dequeue();

                                // zapise predavanou hodnotu do zadane adresy device
                                var result = NativeMethods.setValue(writeValue.Device.DeviceHandle, writeValue.IoAddress, (ushort)writeValue.Type, writeValue.Value, (ushort)writeValue.Flags, writeValue.DateTimeBytes);
                                // A false return from setValue completes the write as Error at
                                // once. On success it becomes WaitingValue, which stops further
                                // sends until a result or a timeout clears it.
                                if (!result)
                                {
                                    writeValue.Complete(WriteResult.Error);
                                    EcdacClient.Logger?.Log(LoggingLevel.Error, $"Write -> ERROR | ECDAC lib returned false int 'setValue' method | {writeValue}", this, null, LoggingSource.ELRIVIO);
                                }
                                else
                                {
                                    WaitingValue = writeValue;
                                    EcdacClient.Logger?.Log(LoggingLevel.Info, $"Write -> SENT | ECDAC lib returned true in 'setValue' method | {writeValue}", this, null, LoggingSource.ELRIVIO);
                                }
                            }
                            else
                            {
                                // A head write waiting on a closed channel is removed as Timeouted
                                // once it is older than its Timeout; until then the waiting
                                // message is logged only once, tracked by IsWaitingLogged.
                                var timeouted = DateTime.Now - writeValue.DateInsert > writeValue.Timeout;
                                if (timeouted)
                                {
                                    writeValue = WriteBuffer.Dequeue();
                                    EcdacClient.Logger?.Log(LoggingLevel.Error, $"Write -> ERROR | timeouted -> device channel state is CLOSED | {writeValue}", this, null, LoggingSource.ELRIVIO);
                                    writeValue.Complete(WriteResult.Timeouted);
                                }
                                else if (!writeValue.IsWaitingLogged)
                                {
                                    EcdacClient.Logger?.Log(LoggingLevel.Debug, $"Write -> WAITING | device channgel state is CLOSED, waiting for open or timeout | {writeValue}", this, null, LoggingSource.ELRIVIO);
                                    writeValue.IsWaitingLogged = true;
                                }
                            }
                        }
                    }

                    // Keeps the walk going after an entry is skipped for having no handlers or a
                    // closed channel. It is cleared by a download request, by returning to
                    // firstChecked, or by an empty queue. An open entry that is not yet due leaves
                    // it unchanged, so at most one download is requested per pass.
                    var ignoreFirstNonRegistered = false;
                    // The first entry rotated in this pass; finding it at the head again means the
                    // whole queue was visited.
                    FileToDownload? firstChecked = null;
                    // Downloads are requested only while a callback pointer exists, which means at
                    // least one file had a handler when this pass began.
                    lock (_lock)
                    if (Files.Count > 0 && fileCallback != IntPtr.Zero)
                    {
                        do
                        {
                            // FileCallback - stahni soubor, pokud musi byt stazen, average ~ pokud nebyl stazen v poslednim readingu
                            if (firstChecked != null && Files.TryPeek(out FileToDownload? peekableFile) && peekableFile == firstChecked)
                            {
                                ignoreFirstNonRegistered = false;
                            }
                            else if (Files.TryDequeue(out FileToDownload? file))
                            {
                                // pokud file download nemá zaregistrovaný žádný handler, preskocim
                                if (!file.IsRegistered)
                                {
                                    // The entry is not put back, so files with no handlers leave
                                    // the queue here.
                                    ignoreFirstNonRegistered = true;
                                    continue;
                                }

                                firstChecked ??= file;

                                // Moved to the back before it is checked. For example, [A closed,
                                // B open and due, C] becomes [C, A, B]: A is skipped, B is
                                // requested, and the walk stops.
                                Files.Enqueue(file);

                                var isChannelReady = file.Device.ChannelState == ChannelState.Open;
                                if (isChannelReady)
                                {
                                    var downloadIntervalElapsed = file.LastDownloadAttempt == null || DateTime.Now.Subtract(file.LastDownloadAttempt.Value) > FileReadInterval;
                                    // stahni soubor, pokud to neni prave neco stahovane anebo pokud to nebylo prave nedavno stahovane
                                    if (downloadIntervalElapsed)
                                    {
                                        // Passes the fixed arguments 1800 and 1 along with the
                                        // callback. LastDownloadAttempt is stamped whether or not
                                        // the request is accepted, so a refused request is retried
                                        // only after FileReadInterval.
                                        if (NativeMethods.downloadFile(file.Device.DeviceHandle, file.FileIOAddress, file.FileName, 1800, 1, fileCallback))
                                        {
                                            EcdacClient.Logger?.Log(LoggingLevel.Debug, $"Download requested - deviceHandle: {file.Device.DeviceHandle}, ioAddress: {file.FileIOAddress}, file name: {file.FileName}", this, null, LoggingSource.ELRIVIO);
                                            file.LastDownloadAttempt = DateTime.Now;
                                        }
                                        else
                                        {
                                            EcdacClient.Logger?.Log(LoggingLevel.Debug, $"Download was NOT requested -> ECDAC 'downloadFile' returned false - deviceHandle: {file.Device.DeviceHandle}, ioAddress: {file.FileIOAddress}, file name: {file.FileName}", this, null, LoggingSource.ELRIVIO);
                                            file.LastDownloadAttempt = DateTime.Now;
                                        }

                                        ignoreFirstNonRegistered = false;
                                    }
                                }
                                else
                                {
                                    EcdacClient.Logger?.Log(LoggingLevel.Debug, $"Download was NOT requested -> channel state is CLOSED - deviceHandle: {file.Device.DeviceHandle}, ioAddress: {file.FileIOAddress}, file name: {file.FileName}", this, null, LoggingSource.ELRIVIO);
                                    ignoreFirstNonRegistered = true;
                                    // Stamped while the channel is closed as well, so after it
                                    // reopens the file waits up to FileReadInterval before its
                                    // next request.
                                    file.LastDownloadAttempt = DateTime.Now;
                                }
                            }
                            else
                            {
                                ignoreFirstNonRegistered = false;
                            }
                        }
                        while (ignoreFirstNonRegistered);
                    }

                    // Cancellation during the delay throws OperationCanceledException, which the
                    // inner catch rethrows and the outer catch swallows to end the loop.
                    await Task.Delay(ReadInterval, cancellationToken);
                }
                catch (OperationCanceledException) { throw; }
                catch (Exception e)
                {
                    // The delay is skipped when a pass fails, so the next pass starts at once.
                    EcdacClient.Logger?.Log(LoggingLevel.Error, $"Error occured while reading changes in {this}", this, e, LoggingSource.ELRIVIO);
                }
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception e)
        {
            // Reading stops here; ReadTask stays set, so StartCommunication returns without
            // starting a new loop.
            EcdacClient.Logger?.Log(LoggingLevel.Error, $"Unexpected Error occured while reading changes in {this}. Reading is aborted !!!", this, e, LoggingSource.ELRIVIO);
        }
    }

    /// <summary>
    /// Clears the file callback first so no further downloads are requested. It then cancels the
    /// token, waits for the task, disposes it and clears ReadTask so StartCommunication can start a
    /// new loop.
    /// </summary>
    public void StopCommunication()
    {
        FileCallbackFunc = null;
        FileCallbackFuncPtr = IntPtr.Zero;

        if (ReadTask != null)
        {
            EcdacClient.Logger?.Log(LoggingLevel.Debug, $"Stop communication -> {this}", this, null, LoggingSource.ELRIVIO);
            lock (_lock)
            {
                try
                {
                    if (ReadTask != null)
                    {
                        ReadTask.CancellationTokenSource.Cancel();

                        if (ReadTask.Task != null)
                        {
                            // Six waits of 5 ms each, about 30 ms in all.
                            var retryCountLeft = 6;
                            while (!ReadTask.Task.IsCompleted && retryCountLeft > 0)
                            {
                                ReadTask.Task.Wait(5);
                                retryCountLeft--;
                            }

                            ReadTask.Task.Dispose();
                        }

                        ReadTask.Task = null;
                        ReadTask = null;
                    }
                }
                catch (OperationCanceledException)
                {
                    // do nothing
                }
                catch (Exception ex)
                {
                    EcdacClient.Logger?.Log(LoggingLevel.Error, $"Error while stopping communication -> {this}", this, ex, LoggingSource.ELRIVIO);
                }
            }
        }
    }

    /// <summary>
    /// Decodes the raw 32-bit value by type. M_CHS, M_LES and M_SP keep bit 0, and M_DP keeps bits
    /// 0–1. M_ME_SC and M_ME_NV read the first two bytes (the low 16 bits on little-endian) as
    /// signed, and M_ME_FL reads all 32 bits as a float. For example, raw 6 as M_DP gives 2, and
    /// raw 0xFFFF as M_ME_SC gives -1.
    /// </summary>
    private double GetValue(ValueType type, uint value)
    {
        float result;
        switch (type)
        {
            case ValueType.M_CHS:
            case ValueType.M_LES:
            case ValueType.M_SP:
                result = value & 1;
                break;
            case ValueType.M_DP:
                result = value & 3;
                break;
            case ValueType.M_ME_SC:
            case ValueType.M_ME_NV:
                result = BitConverter.ToInt16(BitConverter.GetBytes(value));
                break;
            case ValueType.M_ME_FL:
                result = BitConverter.ToSingle(BitConverter.GetBytes(value));
                break;
            default:
                result = value;
                break;
        }

        return result;
    }

    public override string ToString()
    {
        // Used in log messages; shows "Default" when the connection has no local address.
        var addr = LocalAddress == null ? "Default" : LocalAddress.FullName;

        return $"ECDAC connection (localAddress: {addr})";
    }

    #region IDisposable

    private bool disposedValue;

    /// <summary>
    /// Stops the loop only when called through Dispose(), not from the finalizer. Both paths remove
    /// the connection from EcdacClient, and disposedValue limits this to once per instance.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Dispose managed state (managed objects)
                StopCommunication();
            }

            EcdacClient.RemoveConnection(this);

            disposedValue = true;
        }
    }

    ~EcdacConnection()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        // Skips the finalizer, because cleanup has already run.
        GC.SuppressFinalize(this);
    }

    #endregion IDisposable
}
