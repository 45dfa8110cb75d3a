/*
 * Schedules and runs stream recordings and is reached through remoting as IRemoteRecorder.
 * Registered programs sit in programs_ by ID and their states in programStates_. Waiting ones also
 * sit in programQueue_, sorted by start time. StartTimer arms a one-shot timer for extraTimeSpan_
 * before the earliest start, and TimerEntry then starts each due program on its own thread in
 * RecordingEntry. Each running thread owns a stop event in stops_ until it ends, so stopping,
 * removing and shutdown poll stops_ for that entry to disappear. The collections are shared under
 * lock(this), abort_ stays signalled until Start, and the SOAP data file is read by the
 * constructor and written by Stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Security.Permissions;
using System.Threading;
using Bon.Remoting;

namespace Bon
{
  internal sealed class RecorderManager : MarshalByRefObject, IRemoteRecorder, System.Collections.IEnumerable
  {
    /// <summary>
    /// A span of -1 milliseconds, which Timer.Change reads as infinite. As a period it makes each
    /// arming fire once; as a due time it disarms the timer.
    /// </summary>
    private static readonly TimeSpan infinite_ = new TimeSpan(0, 0, 0, 0, -1);
    private readonly string dataBasePath_;
    private readonly IDictionary<string, string> storagePaths_;
    private readonly long minimumSpaceRequirements_;
    private readonly int bufferSize_;
    private readonly TimeSpan extraTimeSpan_;
    private Timer timer_;
    /// <summary>
    /// Signalled means disabled. It is created set, so Enabled is false and any recording aborts
    /// until Start resets it. Stop sets it again, so every recording thread's wait returns index 0
    /// and the thread aborts.
    /// </summary>
    private readonly ManualResetEvent abort_ = new ManualResetEvent(true);
    private readonly SoapFormatter formatter_ = new SoapFormatter();
    private readonly Dictionary<Guid, RegisteredProgram> programs_ = new Dictionary<Guid, RegisteredProgram>();
    private readonly Dictionary<Guid, RecordingStates> programStates_ = new Dictionary<Guid, RecordingStates>();
    /// <summary>
    /// Key is the scheduled start time. Programs with the same start share one list, and only
    /// Waiting programs are queued.
    /// </summary>
    private readonly SortedList<DateTime, List<RegisteredProgram>> programQueue_ = new SortedList<DateTime, List<RegisteredProgram>>();
    /// <summary>
    /// One stop event per running recording thread, keyed by registered ID. A key being present is
    /// how the code tells that thread is still running.
    /// </summary>
    private readonly Dictionary<Guid, ManualResetEvent> stops_ = new Dictionary<Guid, ManualResetEvent>();

    public RecorderManager(string dataBasePath, IDictionary<string, string> storagePaths, long minimumSpaceRequirements, int bufferSize, TimeSpan extraTimeSpan)
    {
      dataBasePath_ = dataBasePath;
      storagePaths_ = storagePaths;
      minimumSpaceRequirements_ = minimumSpaceRequirements;
      bufferSize_ = bufferSize;
      extraTimeSpan_ = extraTimeSpan;

      // The formatter is fully configured before Load, so reading the data file and the later Save
      // use the same settings and the same DateTime surrogate.
      formatter_.AssemblyFormat = FormatterAssemblyStyle.Simple;
      formatter_.FilterLevel = TypeFilterLevel.Full;
      formatter_.TypeFormat = FormatterTypeStyle.TypesWhenNeeded;
      SurrogateSelector surrogates = new SurrogateSelector();
      surrogates.AddSurrogate(typeof(DateTime), new StreamingContext(StreamingContextStates.All), new DateTimeSurrogate());
      formatter_.SurrogateSelector = surrogates;
      // The timer is created without a due time and does nothing until StartTimer arms it.
      timer_ = new Timer(new TimerCallback(TimerEntry));
      // Load only fills the collections and does not arm the timer.
      Load();
    }

    [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
    public override object InitializeLifetimeService()
    {
      // An InitialLeaseTime of zero gives an infinite lease, so remoting doesn't collect this
      // object. The value can only be changed while the lease is still in the Initial state.
      ILease lease = (ILease)base.InitializeLifetimeService();
      if (lease.CurrentState == LeaseState.Initial)
      {
        lease.InitialLeaseTime = TimeSpan.Zero;
      }

      return lease;
    }

    /// <summary>
    /// Appends the program to the list for its start time, creating that list the first time the
    /// time appears. Callers hold the lock.
    /// </summary>
    private void AddQueue(RegisteredProgram program)
    {
      List<RegisteredProgram> programs = null;
      if (!programQueue_.TryGetValue(program.StartTime, out programs))
      {
        programs = new List<RegisteredProgram>();
        programQueue_.Add(program.StartTime, programs);
      }

      programs.Add(program);
    }

    /// <summary>
    /// Looks the program up by its current StartTime, so it must run before StartTime is changed,
    /// as ResetTime does. An emptied list is dropped, so Keys[0] stays a time with pending
    /// programs.
    /// </summary>
    private void RemoveQueue(RegisteredProgram program)
    {
      List<RegisteredProgram> programs = null;
      if (programQueue_.TryGetValue(program.StartTime, out programs))
      {
        programs.Remove(program);
        if (programs.Count == 0)
        {
          programQueue_.Remove(program.StartTime);
        }
      }
    }

    /// <summary>
    /// A missing file or folder gives an empty start without logging. Any other failure is logged
    /// and swallowed. The collections are cleared only after deserialization returns an array, so
    /// an unreadable file or one holding another type leaves them as they were.
    /// </summary>
    private void Load()
    {
      try
      {
        using (FileStream stream = new FileStream(this.dataBasePath_, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          RegisteredProgramPair[] pairs = formatter_.Deserialize(stream) as RegisteredProgramPair[];
          if (pairs == null)
          {
            return;
          }

          programs_.Clear();
          programStates_.Clear();
          programQueue_.Clear();
          for (int i = 0; i < pairs.Length; i++)
          {
            RegisteredProgramPair pair = pairs[i];
            RegisteredProgram program = pair.Program;
            RecordingStates status = pair.RecordingStatus;
            programs_.Add(program.RegisteredID, program);
            programStates_.Add(program.RegisteredID, status);
            // Only Waiting programs go back into the queue. Programs in any other state are kept
            // for status queries but are not scheduled.
            if (status == RecordingStates.Waiting)
            {
              AddQueue(program);
            }
          }
        }
      }
      catch (FileNotFoundException)
      {
      }
      catch (DirectoryNotFoundException)
      {
      }
      catch (Exception ex)
      {
        Logger.Write(ex);
      }
    }

    /// <summary>
    /// Mono's SOAP formatter reads a DateTime field as a value and then asks for ISerializable data
    /// that it never read; this surrogate keeps the value.
    /// </summary>
    private sealed class DateTimeSurrogate : ISerializationSurrogate
    {
      /// <summary>
      /// The ticks and the kind are stored as separate values, so SetObjectData can rebuild the
      /// DateTime with its Local or Utc kind intact.
      /// </summary>
      public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
      {
        info.AddValue("ticks", ((DateTime)obj).Ticks);
        info.AddValue("kind", (int)((DateTime)obj).Kind);
      }

      public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
      {
        // With no serialization info, the incoming object is returned unchanged.
        return info == null ? obj : new DateTime(info.GetInt64("ticks"), (DateTimeKind)info.GetInt32("kind"));
      }
    }

    /// <summary>
    /// The unit stored in the data file: a program paired with its recording state, so both come
    /// back together in Load.
    /// </summary>
    [Serializable]
    private sealed class RegisteredProgramPair
    {
      private readonly RegisteredProgram program_;
      private readonly RecordingStates recordingState_;

      public RegisteredProgramPair(RegisteredProgram program, RecordingStates recordingState)
      {
        program_ = program;
        recordingState_ = recordingState;
      }

      public RegisteredProgram Program
      {
        get
        {
          return program_;
        }
      }

      public RecordingStates RecordingStatus
      {
        get
        {
          return recordingState_;
        }
      }
    }

    /// <summary>
    /// Writes to the data path plus ".tmp" and swaps it in only after serialization succeeds, so a
    /// failed write leaves the previous file in place. On failure the temp file is deleted and the
    /// exception rethrown. Callers hold the lock.
    /// </summary>
    private void Save()
    {
      string folderPath = Path.GetDirectoryName(dataBasePath_);
      if (!Directory.Exists(folderPath))
      {
        Directory.CreateDirectory(folderPath);
      }

      string tempFilePath = dataBasePath_ + ".tmp";
      try
      {
        using (FileStream stream = new FileStream(tempFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
        {
          List<RegisteredProgramPair> pairs = new List<RegisteredProgramPair>();
          foreach (RegisteredProgram program in programs_.Values)
          {
            pairs.Add(new RegisteredProgramPair(program, programStates_[program.RegisteredID]));
          }

          formatter_.Serialize(stream, pairs.ToArray());
          stream.Close();
        }

        // File.Move cannot overwrite, so the old file is deleted first. File.Delete does nothing
        // when the file doesn't exist yet.
        File.Delete(dataBasePath_);
        File.Move(tempFilePath, dataBasePath_);
      }
      catch
      {
        File.Delete(tempFilePath);
        throw;
      }
    }

    /// <summary>
    /// Arms the timer for the earliest queued start minus extraTimeSpan_, clamped to now so an
    /// overdue program fires at once. For example, with a 20:00 start and a five-minute extra span
    /// it fires at 19:55; if it is already 19:58, the due time is zero.
    /// </summary>
    private void StartTimer()
    {
      if (programQueue_.Count > 0)
      {
        DateTime now = DateTime.Now;
        DateTime startTime = programQueue_.Keys[0] - extraTimeSpan_;
        if (startTime < now)
        {
          startTime = now;
        }

        timer_.Change(startTime - now, infinite_);
        // The Continuous flag is requested only while something is queued; with an empty queue it
        // is dropped.
        ExecutionStateController.SetState(ExecutionState.SystemRequired | ExecutionState.Continuous);
      }
      else
      {
        ExecutionStateController.SetState(ExecutionState.SystemRequired);
      }
    }

    internal void Start()
    {
      lock (this)
      {
        // Resetting abort_ makes Enabled true and lets recording threads run past their waits.
        abort_.Reset();
        StartTimer();
      }
    }

    /// <summary>
    /// Disarms the timer and signals abort_ under the lock. It then polls every 500 ms, outside the
    /// lock, until every recording thread has removed its stops_ entry, and only then saves.
    /// Exceptions from Save reach the caller.
    /// </summary>
    internal void Stop()
    {
      lock (this)
      {
        timer_.Change(infinite_, infinite_);
        abort_.Set();
      }

      // Wait for all recording threads to finish.
      for (; ; )
      {
        lock (this)
        {
          if (stops_.Count == 0)
          {
            break;
          }
        }

        Thread.Sleep(500);
      }

      lock (this)
      {
        Save();
      }

      ExecutionStateController.SetState(ExecutionState.SystemRequired);
    }

    /// <summary>
    /// Starts a thread only from Waiting or a finished state, so a program already recording is
    /// skipped and stops_.Add never meets a duplicate key. The stop event is added before the
    /// thread starts, because RecordingEntry reads it from stops_. The program and the manual flag
    /// travel together as one KeyValuePair, since ParameterizedThreadStart takes a single object.
    /// </summary>
    private void StartRecord(RegisteredProgram program, bool isManual)
    {
      RecordingStates status = programStates_[program.RegisteredID];
      switch (status)
      {
        case RecordingStates.Waiting:
        case RecordingStates.RecordingFnished:
        case RecordingStates.RecordingStoppedForManual:
        case RecordingStates.RecordingAborted:
          stops_.Add(program.RegisteredID, new ManualResetEvent(false));
          if (isManual)
          {
            programStates_[program.RegisteredID] = RecordingStates.RecordingForManualStart;
          }
          else
          {
            programStates_[program.RegisteredID] = RecordingStates.RecordingForRegisterdProgram;
          }

          RemoveQueue(program);
          Thread thread = new Thread(new ParameterizedThreadStart(RecordingEntry));
          thread.Start(new KeyValuePair<RegisteredProgram, bool>(program, isManual));
          break;
      }
    }

    /// <summary>
    /// Signals the recording thread's stop event and returns without waiting. It does nothing if
    /// the program isn't recording.
    /// </summary>
    private void StopRecord(RegisteredProgram program)
    {
      ManualResetEvent stop = null;
      if (stops_.TryGetValue(program.RegisteredID, out stop))
      {
        stop.Set();
      }
    }

    /// <summary>
    /// Callers first wait until no thread is recording the program. The timer is re-armed because
    /// the queue head may have changed.
    /// </summary>
    private void Remove(RegisteredProgram program)
    {
      programs_.Remove(program.RegisteredID);
      programStates_.Remove(program.RegisteredID);
      RemoveQueue(program);
      StartTimer();
    }

    public bool Enabled
    {
      get
      {
        // WaitOne(0) tests the event without blocking.
        return !abort_.WaitOne(0);
      }
    }

    public int Count
    {
      get
      {
        lock (this)
        {
          return programs_.Count;
        }
      }
    }

    public IRegisteredProgram this[Guid registeredID]
    {
      get
      {
        lock (this)
        {
          RegisteredProgram program = null;
          if (!programs_.TryGetValue(registeredID, out program))
          {
            throw new ArgumentException("Program not registered.");
          }

          return program;
        }
      }
    }

    public long MinimumSpaceRequirements
    {
      get
      {
        return minimumSpaceRequirements_;
      }
    }

    public string[] StorageIDs
    {
      get
      {
        // Returns a copy of the configured IDs, so callers can't change the storage map.
        List<string> ids = new List<string>(storagePaths_.Keys);
        return ids.ToArray();
      }
    }

    /// <summary>
    /// Resolves the drive root of the configured path and reports its free bytes. Any failure
    /// reading the drive returns 0, which counts as out of space whenever the minimum is above
    /// zero.
    /// </summary>
    public long GetCurrentSpaces(string storageID)
    {
      string storagePath = null;
      if (!storagePaths_.TryGetValue(storageID, out storagePath))
      {
        throw new ArgumentException("Invalid storage ID.");
      }

      string rootName = Directory.GetDirectoryRoot(storagePath);
      try
      {
        DriveInfo info = new DriveInfo(rootName);
        return info.AvailableFreeSpace;
      }
      catch
      {
        return 0;
      }
    }

    /// <summary>
    /// The base folder is the literal text of the format before its first '{'. If that prefix ends
    /// with a separator it is the folder itself, otherwise its parent. For example, with
    /// "D:\Rec\show_{0}.ts" the base is "D:\Rec\", and a file name of "..\x" expands to
    /// "D:\Rec\show_..\x.ts". That normalizes to "D:\Rec\x.ts" and passes, while "\..\..\x" escapes
    /// to "D:\x.ts" and is rejected. An empty prefix uses the current directory.
    /// </summary>
    private static bool IsWithinStorageFolder(string formatString, string filePath)
    {
      int brace = formatString.IndexOf('{');
      string prefix = brace >= 0 ? formatString.Substring(0, brace) : formatString;
      string baseFolder;
      if (prefix.Length == 0)
      {
        baseFolder = Directory.GetCurrentDirectory();
      }
      else
      {
        string fullPrefix = Path.GetFullPath(prefix);
        bool endsWithSeparator = prefix.EndsWith(Path.DirectorySeparatorChar.ToString()) || prefix.EndsWith(Path.AltDirectorySeparatorChar.ToString());
        baseFolder = endsWithSeparator ? fullPrefix : (Path.GetDirectoryName(fullPrefix) ?? fullPrefix);
      }

      // Ending the base with exactly one separator keeps "D:\Rec" from matching paths under
      // "D:\Recordings". The comparison ignores case.
      baseFolder = baseFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string fullPath = Path.GetFullPath(filePath);
      return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
    }

    private void WriteLog(RegisteredProgram program, string message)
    {
      // Each time is logged as local time followed by its UTC value in brackets.
      Logger.Write(
        "{0}: {1}\r\n"
        + " Stream URL={2}\r\n"
        + " Start time={3} [{4}]\r\n"
        + " End time={5} [{6}]\r\n"
        + " Tuning space={7}:{8}:{9}\r\n"
        + " Program ID={10}",
        message,
        program.RegisteredID,
        program.TunerStreamUrl,
        program.StartTime, program.StartTime.ToUniversalTime(),
        program.EndTime, program.EndTime.ToUniversalTime(),
        program.TuningSpace, program.Channel, program.ServiceID,
        program.ProgramID);
    }

    private void WriteLog(RegisteredProgram program, string message, string filePath, DateTime realStartTime, DateTime realEndTime, long currentSpaces)
    {
      Logger.Write(
        "{0}: {1}\r\n"
        + " Stream URL={2}\r\n"
        + " File path={3}\r\n"
        + " Start time={4} [{5}]\r\n"
        + " End time={6} [{7}]\r\n"
        + " Real start time={8} [{9}]\r\n"
        + " Real end time={10} [{11}]\r\n"
        + " Tuning space={12}:{13}:{14}\r\n"
        + " Program ID={15}\r\n"
        + " Storage spaces={16} / {17}",
        message,
        program.RegisteredID,
        program.TunerStreamUrl,
        filePath,
        program.StartTime, program.StartTime.ToUniversalTime(),
        program.EndTime, program.EndTime.ToUniversalTime(),
        realStartTime, realStartTime.ToUniversalTime(),
        realEndTime, realEndTime.ToUniversalTime(),
        program.TuningSpace, program.Channel, program.ServiceID,
        program.ProgramID,
        currentSpaces,
        minimumSpaceRequirements_);
    }

    /// <summary>
    /// The storage ID and file name are checked before the lock, so bad arguments never touch the
    /// collections. The new program starts Waiting and is queued. The timer is re-armed in case
    /// this start is now the earliest.
    /// </summary>
    public Guid RegisterProgram(IUrl tunerStreamUrl, int tuningSpace, int channel, int serviceID, int programID, DateTime startTime, DateTime endTime, string storageID, string fileName)
    {
      if (!storagePaths_.ContainsKey(storageID))
      {
        throw new ArgumentException("Invalid storage ID.");
      }

      if (string.IsNullOrEmpty(fileName))
      {
        throw new ArgumentException("Invalid file name.");
      }

      RegisteredProgram program = new RegisteredProgram(
              tunerStreamUrl, tuningSpace, channel, serviceID, programID,
              startTime, endTime, storageID, fileName);
      lock (this)
      {
        programs_.Add(program.RegisteredID, program);
        programStates_.Add(program.RegisteredID, RecordingStates.Waiting);
        AddQueue(program);

        WriteLog(program, "Program registered");

        StartTimer();
      }

      return program.RegisteredID;
    }

    /// <summary>
    /// Creates a program with ProgramID -1 and a nominal one-hour window, and starts it at once as
    /// manual. Manual recordings ignore EndTime and run until stopped, aborted, out of space or the
    /// stream ends. The private StartRecord takes the program back out of the queue.
    /// </summary>
    public Guid StartRecord(IUrl tunerStreamUrl, int tuningSpace, int channel, int serviceID, string storageID, string fileName)
    {
      if (!storagePaths_.ContainsKey(storageID))
      {
        throw new ArgumentException("Invalid storage ID.");
      }

      if (string.IsNullOrEmpty(fileName))
      {
        throw new ArgumentException("Invalid file name.");
      }

      DateTime now = DateTime.Now;
      RegisteredProgram program = new RegisteredProgram(
              tunerStreamUrl, tuningSpace, channel, serviceID, -1, now,
              now.AddHours(1), storageID, fileName);
      lock (this)
      {
        programs_.Add(program.RegisteredID, program);
        programStates_.Add(program.RegisteredID, RecordingStates.Waiting);
        AddQueue(program);

        WriteLog(program, "Program registered and start recording");

        StartRecord(program, true);
      }

      return program.RegisteredID;
    }

    public RecordingStates GetRecordingStatus(Guid registeredID)
    {
      lock (this)
      {
        // The initial value only satisfies the out parameter; unknown IDs throw.
        RecordingStates state = RecordingStates.Waiting;
        if (!programStates_.TryGetValue(registeredID, out state))
        {
          throw new ArgumentException("Program not registered.");
        }

        return state;
      }
    }

    /// <summary>
    /// Starts the program as a manual recording even if it was Waiting for its scheduled time. The
    /// timer is re-armed because the program has left the queue. A program already recording is
    /// left as it is.
    /// </summary>
    public void StartRecord(Guid registeredID)
    {
      lock (this)
      {
        RegisteredProgram program = null;
        if (!programs_.TryGetValue(registeredID, out program))
        {
          throw new ArgumentException("Program not registered.");
        }

        StartRecord(program, true);

        StartTimer();
      }
    }

    /// <summary>
    /// The nested lock on the program makes RecordingEntry's read of EndTime see both new times
    /// together. A Waiting program is re-keyed in the queue. A recording one gets new times in
    /// place, which scheduled recordings pick up on their next loop pass. A finished one returns to
    /// Waiting and is queued again.
    /// </summary>
    public void ResetTime(Guid registeredID, DateTime startTime, DateTime endTime)
    {
      lock (this)
      {
        RegisteredProgram program = null;
        if (!programs_.TryGetValue(registeredID, out program))
        {
          throw new ArgumentException("Program not registered.");
        }

        lock (program)
        {
          RecordingStates previousStatus = programStates_[program.RegisteredID];
          switch (previousStatus)
          {
            case RecordingStates.Waiting:
              RemoveQueue(program);
              program.StartTime = startTime;
              program.EndTime = endTime;
              AddQueue(program);
              StartTimer();
              break;
            case RecordingStates.RecordingForManualStart:
            case RecordingStates.RecordingForRegisterdProgram:
              program.StartTime = startTime;
              program.EndTime = endTime;
              break;
            case RecordingStates.RecordingAborted:
            case RecordingStates.RecordingFnished:
            case RecordingStates.RecordingStoppedForManual:
              program.StartTime = startTime;
              program.EndTime = endTime;
              programStates_[program.RegisteredID] = RecordingStates.Waiting;
              AddQueue(program);

              DateTime now = DateTime.Now;
              // If the new start has already passed, recording begins at once. It is started as
              // manual, so it runs until stopped rather than until the new end time.
              if (now >= startTime)
              {
                StartRecord(program, true);
              }
              else
              {
                StartTimer();
              }

              break;
          }

          WriteLog(program, "Reset program time");
        }
      }
    }

    /// <summary>
    /// Signals the thread, then polls every 500 ms until RecordingEntry removes its stops_ entry,
    /// sleeping outside the lock so the thread can take it to finish. Returns at once when the
    /// program isn't recording.
    /// </summary>
    public void StopRecord(Guid registeredID)
    {
      RegisteredProgram program = null;

      lock (this)
      {
        if (!programs_.TryGetValue(registeredID, out program))
        {
          throw new ArgumentException("Program not registered.");
        }

        StopRecord(program);
      }

      for (; ; )
      {
        lock (this)
        {
          if (!stops_.ContainsKey(program.RegisteredID))
          {
            break;
          }
        }

        Thread.Sleep(500);
      }
    }

    /// <summary>
    /// Stops and waits for any recording thread the same way StopRecord does, so the program is
    /// never dropped while a thread still updates its state.
    /// </summary>
    public void Remove(Guid registeredID)
    {
      RegisteredProgram program = null;

      lock (this)
      {
        if (!programs_.TryGetValue(registeredID, out program))
        {
          throw new ArgumentException("Program not registered.");
        }

        StopRecord(program);
      }

      for (; ; )
      {
        lock (this)
        {
          if (!stops_.ContainsKey(program.RegisteredID))
          {
            break;
          }
        }

        Thread.Sleep(500);
      }

      lock (this)
      {
        Remove(program);
      }

      WriteLog(program, "Program removed");
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
      lock (this)
      {
        // Enumerates a snapshot array, so later registrations or removals don't affect an
        // enumeration in progress.
        return new RemoteEnumerator(new List<RegisteredProgram>(programs_.Values).ToArray().GetEnumerator());
      }
    }

    /// <summary>
    /// Runs on a thread-pool thread when the timer fires. It uses the same extraTimeSpan_ lead as
    /// StartTimer to decide whether the head list is due, then drains that list. Programs no longer
    /// Waiting are skipped, and StartRecord's RemoveQueue drops the emptied list.
    /// </summary>
    private void TimerEntry(object state)
    {
      lock (this)
      {
        if (programQueue_.Count > 0)
        {
          DateTime now = DateTime.Now;
          DateTime startTime = programQueue_.Keys[0] - extraTimeSpan_;
          if (now >= startTime)
          {
            List<RegisteredProgram> programs = programQueue_.Values[0];
            while (programs.Count > 0)
            {
              RegisteredProgram program = programs[0];
              programs.RemoveAt(0);

              RecordingStates status = RecordingStates.Waiting;
              if (programStates_.TryGetValue(program.RegisteredID, out status))
              {
                if (status == RecordingStates.Waiting)
                {
                  StartRecord(program, false);
                }
              }
            }
          }
        }

        // Always re-arms, so an early or empty firing just schedules the next start.
        StartTimer();
      }
    }

    /// <summary>
    /// Body of one recording thread. It records from the tuner stream to a file until its end time
    /// (scheduled mode), a stop signal, abort_, stream end or low disk space. Its result is stored
    /// in programStates_.
    /// </summary>
    private void RecordingEntry(object argument)
    {
      KeyValuePair<RegisteredProgram, bool> pair = (KeyValuePair<RegisteredProgram, bool>)argument;
      RegisteredProgram program = pair.Key;
      bool isManual = pair.Value;
      Thread.CurrentThread.Name = string.Format("Recording: {0}", program.RegisteredID);
      ManualResetEvent stop = null;

      lock (this)
      {
        stop = stops_[program.RegisteredID];
      }

      try
      {
        // The end time is padded by extraTimeSpan_, matching the early start.
        DateTime endTime = program.EndTime + extraTimeSpan_;
        DateTime recordingStartTime = DateTime.Now;
        string formatString = storagePaths_[program.StorageID];
        // Format arguments: {0} file name, {1} registered ID, {2}/{3} scheduled start, {4}/{5}
        // scheduled end, {6}/{7} actual start, {8}/{9} padded end, {10}-{12} tuning space, channel
        // and service, {13} program ID, {14}/{15} registered time. Each pair is local then UTC.
        string filePath = string.Format(
          formatString,
          program.FileName,
          program.RegisteredID,
          program.StartTime, program.StartTime.ToUniversalTime(),
          program.EndTime, program.EndTime.ToUniversalTime(),
          recordingStartTime, recordingStartTime.ToUniversalTime(),
          endTime, endTime.ToUniversalTime(),
          program.TuningSpace, program.Channel, program.ServiceID,
          program.ProgramID,
          program.RegisteredTime, program.RegisteredTime.ToUniversalTime());
        // A name that expands outside the storage folder throws, and the catch below marks the
        // program aborted.
        if (!IsWithinStorageFolder(formatString, filePath))
        {
          throw new ArgumentException("Invalid file name.");
        }

        long currentSpaces = GetCurrentSpaces(program.StorageID);
        if (currentSpaces < minimumSpaceRequirements_)
        {
          WriteLog(program, "Recorder out of storage space", filePath, recordingStartTime, endTime, currentSpaces);
          throw new IOException("Recorder out of storage space.");
        }

        string folderPath = Path.GetDirectoryName(filePath);
        if (!Directory.Exists(folderPath))
        {
          Directory.CreateDirectory(folderPath);
        }

        using (FileStream file = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
        using (StreamClient client = new StreamClient())
        {
          // Both timeouts passed to Connect are 30 seconds plus the extra span.
          int timeout = 30000 + (int)extraTimeSpan_.TotalMilliseconds;
          client.Connect(
              program.TunerStreamUrl,
              program.TuningSpace,
              program.Channel,
              program.ServiceID,
              program.ProgramID,
              timeout,
              timeout,
              true,
              "Recorder; " + this.GetType().Assembly.FullName);

          byte[] buffer = new byte[bufferSize_];
          if (isManual)
          {
            WriteLog(program, "Begin recording with manual start", filePath, recordingStartTime, endTime, currentSpaces);
          }
          else
          {
            WriteLog(program, "Begin recording", filePath, recordingStartTime, endTime, currentSpaces);
          }

          bool isTimedout = false;
          for (; ; )
          {
            // -1 makes the wait below infinite; manual recordings never time out on EndTime.
            int waitTimeout = -1;
            if (!isManual)
            {
              lock (program)
              {
                // EndTime is re-read on every pass so ResetTime changes take effect during
                // recording.
                endTime = program.EndTime + extraTimeSpan_;
              }

              DateTime now = DateTime.Now;
              if (now >= endTime)
              {
                isTimedout = true;
                break;
              }

              TimeSpan distance = endTime - now;
              // WaitAny takes an int, so waits longer than int.MaxValue milliseconds are clamped;
              // the loop re-checks the end time afterwards.
              if (distance.TotalMilliseconds > int.MaxValue)
              {
                waitTimeout = int.MaxValue;
              }
              else
              {
                waitTimeout = (int)distance.TotalMilliseconds;
              }
            }

            IAsyncResult result = client.BeginRead(buffer, 0, buffer.Length, null, null);
            int readBytes = 0;
            try
            {
              // WaitAny reports the lowest signalled index, so abort wins over a stop, and a stop
              // wins over arrived data. The finally clause ends the pending read on every exit
              // from this block, so no read is left outstanding.
              int index = WaitHandle.WaitAny(new WaitHandle[] { abort_, stop, result.AsyncWaitHandle }, waitTimeout);
              if (index == WaitHandle.WaitTimeout)
              {
                continue;
              }

              if (index == 0)
              {
                throw new OperationCanceledException("Recording aborted manually.");
              }

              if (index == 1)
              {
                break;
              }
            }
            finally
            {
              readBytes = client.EndRead(result);
            }

            // A zero-byte read means the stream has ended.
            if (readBytes == 0)
            {
              break;
            }

            file.Write(buffer, 0, readBytes);

            // Free space is re-checked after every write; dropping below the minimum ends the
            // recording.
            currentSpaces = GetCurrentSpaces(program.StorageID);
            if (currentSpaces < minimumSpaceRequirements_)
            {
              break;
            }

            ExecutionStateController.SetState(ExecutionState.SystemRequired);
          }

          currentSpaces = GetCurrentSpaces(program.StorageID);
          if (isManual)
          {
            WriteLog(program, "Recording stopped", filePath, recordingStartTime, endTime, currentSpaces);
          }
          else
          {
            WriteLog(program, "Recording finished", filePath, recordingStartTime, endTime, currentSpaces);
          }

          // Only reaching the end time gives RecordingFnished. A stop, the stream ending or low
          // space gives RecordingStoppedForManual. The state is written only if the program is
          // still registered.
          lock (this)
          {
            if (programStates_.ContainsKey(program.RegisteredID))
            {
              if (isTimedout)
              {
                programStates_[program.RegisteredID] = RecordingStates.RecordingFnished;
              }
              else
              {
                programStates_[program.RegisteredID] = RecordingStates.RecordingStoppedForManual;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure, including abort_, marks the program aborted and keeps the exception on the
        // program.
        lock (this)
        {
          if (programStates_.ContainsKey(program.RegisteredID))
          {
            programStates_[program.RegisteredID] = RecordingStates.RecordingAborted;
          }

          program.AbortedException = ex;
        }

        Logger.Write(ex);
      }
      finally
      {
        // Removing the entry is what ends the polling in StopRecord, Remove and Stop, and also
        // lets the program be started again. The event is closed only after it is out of stops_.
        lock (this)
        {
          stops_.Remove(program.RegisteredID);
        }

        stop.Close();
      }
    }
  }
}
