/*
 * Publishes every tuner the factory yields as an HTTP transport stream, serves files from a local
 * web root, and exposes tuners, a tuner collection and a recorder over a .NET Remoting HTTP
 * channel. Settings come from the registry. When that read fails, the defaults set in the
 * constructor and field initializers stay. The constructor builds everything, but only Start opens
 * the listener, the recorder and the channel. AcceptEntry receives each request. It hands local
 * files to a pool thread and hands tuner streams to a dedicated thread. tuners_ and tunerFacades_
 * share the same stream-path keys, and the streaming threads use the facades to register and
 * remove their end points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Text;
using System.Threading;

using Bon.Remoting;

namespace Bon
{
  /// <summary>
  /// Owns the HTTP listener, the remoting channel, the tuners, their facades, the recorder manager
  /// and an optional firewall manager. Call Start after construction. Stop halts everything and can
  /// be followed by Start. Dispose also releases the tuners and the firewall rules.
  /// </summary>
  internal sealed class StreamManager
    : IDisposable
  {
    /// <summary>
    /// Fallback value. The constructor overwrites it from the registry, and it must begin with "/"
    /// or construction throws.
    /// </summary>
    private readonly string streamBasePath_ = "/stream";
    private readonly string streamContentType_ = "video/mpeg";
    /// <summary>
    /// Maps a stream URL path such as "/stream/Tuner0.ts" to its tuner. AcceptEntry looks up
    /// incoming request paths here, so the key must equal Request.Url.AbsolutePath exactly.
    /// </summary>
    private readonly Dictionary<string,ITuner> tuners_ = new Dictionary<string,ITuner>();
    /// <summary>
    /// Keyed by the same paths as tuners_. Streaming threads lock on this dictionary while adding
    /// or removing end points on a facade.
    /// </summary>
    private readonly Dictionary<string,TunerFacade> tunerFacades_ = new Dictionary<string,TunerFacade>();
    /// <summary>
    /// Holds at least one entry after construction. Index 0 names this server in the remote control
    /// URL and in rendered pages.
    /// </summary>
    private readonly string[] externalAddresses_;
    private readonly IUrl remoteControlUrl_;
    /// <summary>
    /// Gates only Start and Stop of the recorder and the Dispose-time stop. The recorder manager is
    /// created and published either way.
    /// </summary>
    private readonly bool enableRecorder_ = true;
    private readonly bool enableLocalWebServer_ = true;
    private readonly string localWebServerRootPath_ = StreamServiceRegistryAccessor.GetDefaultLocalWebServerRootPath();
    private HttpListener listener_;
    private HttpServerChannel channel_;
    private TunerCollectionFacade remoteTuners_;
    private RecorderManager recorderManager_;
    /// <summary>
    /// Stays null unless the registry enables automatic firewall management. Each use is guarded by
    /// a null check.
    /// </summary>
    private FirewallManager firewall_;
    /// <summary>
    /// Characters that make AcceptEntry reject a request path outright: the listed punctuation plus
    /// every control character 0–31.
    /// </summary>
    private static readonly char[] invalidPathChars_;
    static StreamManager()
    {
      List<char> invalidPathChars = new List<char>(new char[] {'\\', ':', ';', '&', '~', '#', '@', '<', '>', '"', '!', '?', '+', '*', '%', '$', '+', '^', '|', '`', '\'' });
      for(int i=0; i<32; i++) {
        invalidPathChars.Add((char)i);
      }
      invalidPathChars_ = invalidPathChars.ToArray();
    }

    /// <summary>
    /// Reads the settings, then builds the components in a fixed order. The listener prefix comes
    /// before the remote channel, the channel before the tuners are marshaled onto it, and the
    /// firewall Commit comes after every port has been added. An exception from tuner creation
    /// other than BonException, or a duplicate stream path, aborts construction.
    /// </summary>
    public StreamManager()
    {
      int streamPort = 26110;
      string streamNameFormat = "{0}{1}.ts";
      int remotePort = 26111;
      string remoteBasePath = "/remote";
      // 100 MiB = 104,857,600 bytes. It is handed to RecorderManager, and bufferSize (4 MiB) goes
      // with it.
      long minimumSpaceRequirements = 100L * 1024 * 1024;
      int bufferSize = 4 * 1024 * 1024;
      string databasePath = StreamServiceRegistryAccessor.GetDefaultDatabasePath();
      TimeSpan extraTimeSpan = StreamServiceRegistryAccessor.GetDefaultExtraTimeSpan();
      Dictionary<string,string> storagePaths = new Dictionary<string,string>();
      Dictionary<string,string> defaultPlayers = new Dictionary<string,string>(StreamServiceRegistryAccessor.GetDefaultDefaultPlayers());
      // Registry values are assigned one by one. An exception midway keeps the values already read
      // and leaves the rest at the defaults above, because the catch only logs.
      try {
        using(StreamServiceRegistryAccessor registry = new StreamServiceRegistryAccessor(false, CultureInfo.InvariantCulture)) {
          streamPort = registry.StreamPort;
          streamBasePath_ = registry.StreamBasePath;
          streamNameFormat = registry.StreamNameFormat;
          streamContentType_ = registry.StreamContentType;
          remotePort = registry.RemotePort;
          remoteBasePath = registry.RemoteBasePath;
          enableLocalWebServer_ = registry.EnableLocalWebServer;
          localWebServerRootPath_ = registry.LocalWebServerRootPath;
          enableRecorder_ = registry.EnableRecorder;
          minimumSpaceRequirements = registry.MinimumSpaceRequirements;
          bufferSize = registry.BufferSize;
          databasePath = registry.DatabasePath;
          extraTimeSpan = registry.ExtraTimeSpan;
          if(registry.EnableAutoFirewallManagement) {
            firewall_ = new FirewallManager(StreamService.ServiceName, registry.FirewallScopeIsFree);
          }
          // Registry entries overwrite same-named keys, so defaultPlayers keeps the built-in
          // defaults that the registry does not redefine.
          using(RegistryDictionary storages = registry.StoragePaths) {
            foreach(KeyValuePair<string,string> kv in storages) {
              storagePaths[kv.Key] = kv.Value;
            }
          }
          using(RegistryDictionary players = registry.DefaultPlayers) {
            foreach(KeyValuePair<string,string> kv in players) {
              defaultPlayers[kv.Key] = kv.Value;
            }
          }
        }
      }
      catch(Exception ex) {
        Logger.Write(ex);
      }
      if(!streamBasePath_.StartsWith("/")) {
        throw new BonException("StreamBasePath is not start with \"/\": StreamBasePath=\"{0}\"", streamBasePath_);
      }
      if(!remoteBasePath.StartsWith("/")) {
        throw new BonException("RemoteBasePath is not start with \"/\": RemoteBasePath=\"{0}\"", remoteBasePath);
      }
      { //Init External Addresses
        List<string> externalAddresses = new List<string>();
        // Collects every non-loopback unicast address on every interface. Each one becomes its
        // reverse-DNS host name when resolvable and its textual IP when the lookup throws.
        foreach(NetworkInterface intf in NetworkInterface.GetAllNetworkInterfaces()) {
          foreach(UnicastIPAddressInformation addrInfo in intf.GetIPProperties().UnicastAddresses) {
            if(!IPAddress.IsLoopback(addrInfo.Address)) {
              try {
                IPHostEntry entry = Dns.GetHostEntry(addrInfo.Address);
                externalAddresses.Add(entry.HostName);
              }
              catch {
                externalAddresses.Add(addrInfo.Address.ToString());
              }
            }
          }
        }
        // Guarantees a non-empty array even on a machine with only loopback addresses.
        if(externalAddresses.Count == 0) {
          externalAddresses.Add(Environment.MachineName.ToLower());
        }
        externalAddresses_ = externalAddresses.ToArray();
      }
      #region Init Stream Listener
      listener_ = new HttpListener();
      listener_.Prefixes.Add(String.Format("http://+:{0}{1}/", streamPort, streamBasePath_));
      if(firewall_ != null) {
        firewall_.Add("Stream", ProtocolType.Tcp, streamPort);
      }
      #endregion
      #region Init Remote Channel
      SoapServerFormatterSinkProvider provider = new SoapServerFormatterSinkProvider();
      // The Low filter level restricts what the formatter will deserialize from incoming calls to
      // basic remoting types.
      provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
      // Mono's SOAP formatter cannot read a DateTime inside a call, so the channel takes the binary format too.
      BinaryServerFormatterSinkProvider binaryProvider = new BinaryServerFormatterSinkProvider();
      binaryProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
      // Chains the binary sink after the SOAP sink, so the server channel accepts calls in either
      // format.
      provider.Next = binaryProvider;
      Hashtable properties = new Hashtable();
      properties["port"] = remotePort.ToString();
      properties["includeVersions"] = true;
      properties["strictBinding"] = true;
      if(firewall_ != null) {
        firewall_.Add("Remote", ProtocolType.Tcp, remotePort);
      }
      // strictBinding with a fixed port makes the channel bind exactly that port instead of
      // falling back to another one.
      channel_ = new HttpServerChannel(properties, provider);
      ChannelServices.RegisterChannel(channel_, false);
      remoteControlUrl_ = new UrlBuilder(Uri.UriSchemeHttp, externalAddresses_[0], remotePort, remoteBasePath).Url;
      #endregion
      #region Init Stream Tuners
      StringBuilder info = new StringBuilder();
      List<Remoting.IRemoteTuner> remoteTuners = new List<Remoting.IRemoteTuner>();
      TunerFactory factory = new TunerFactory();
      foreach(ITunerDefinition definition in factory) {
        try {
          // Keeps creating tuners from the same definition until CreateTuner throws BonException.
          // That exception is the loop's only normal exit. It is caught below and logged as a
          // warning, so a definition with no devices just logs and moves on.
          for(;;) {
            ITuner tuner = definition.CreateTuner(definition.DefaultCasCardReader);
            // For a tuner named "Tuner" with device ID 0 and the default format "{0}{1}.ts", this
            // yields "/stream/Tuner0.ts". Two tuners producing the same path make tuners_.Add
            // throw ArgumentException, which is not caught here.
            string path = String.Format("{0}/{1}", streamBasePath_, String.Format(streamNameFormat, tuner.TunerName, tuner.DeviceID));
            tuners_.Add(path, tuner);
            TunerFacade facade = new TunerFacade(tuner, externalAddresses_, streamPort, path, defaultPlayers);
            tunerFacades_.Add(path, facade);
            string remotingUri = String.Format("{0}/{1}{2}.rem", remoteBasePath, tuner.TunerName, tuner.DeviceID);
            // Marshal takes a relative object URI, so the leading "/" is trimmed:
            // "/remote/Tuner0.rem" becomes "remote/Tuner0.rem" on the channel.
            RemotingServices.Marshal(facade, remotingUri.TrimStart('/'), typeof(Remoting.IRemoteTuner));
            remoteTuners.Add(facade);
            info.AppendFormat("\r\nDevice name: {0} [{1}]\r\nStream path: {2}\r\n", tuner.DeviceName, tuner.DeviceID, path);
          }
        }
        catch(BonException ex) {
          Logger.Write(TraceType.Warning, ex);
        }
      }
      // The collection object is published only when at least one tuner exists. Otherwise
      // remoteTuners_ stays null and only a notice is logged.
      if(tuners_.Count >= 1) {
        remoteTuners_ = new TunerCollectionFacade(remoteTuners.ToArray());
        string remotingUri = String.Format("{0}/{1}", remoteBasePath, RemoteStreamService.TunerCollectionUri);
        RemotingServices.Marshal(remoteTuners_, remotingUri.TrimStart('/'), typeof(Remoting.IRemoteTunerCollection));
        info.AppendFormat("\r\nTuner collection path: {0}\r\n", remotingUri);
      }
      else {
        info.Append("\r\nTuner not found.\r\n");
      }
      #endregion
      #region Init Recorder
      // Created and published regardless of enableRecorder_. Its Count is reported in the startup
      // log either way.
      recorderManager_ =  new RecorderManager(databasePath, storagePaths, minimumSpaceRequirements, bufferSize, extraTimeSpan);
      {
        string remotingUri = String.Format("{0}/{1}", remoteBasePath, RemoteStreamService.RecorderUri);
        RemotingServices.Marshal(recorderManager_, remotingUri.TrimStart('/'), typeof(Remoting.IRemoteRecorder));
        info.AppendFormat("\r\nRecorder path: {0} ({1}, Count={2})\r\n", remotingUri, (enableRecorder_) ? "Enable" : "Disable", recorderManager_.Count);
        if(enableLocalWebServer_) {
          info.AppendFormat("\r\nEnable local web server: {0}\r\n", localWebServerRootPath_);
        }
      }
      #endregion
      if(firewall_ != null) {
        // Applies all rules added above in one step, after both ports are known.
        firewall_.Commit();
      }
      Logger.Write("{0}\r\n{1}", GetType().Assembly.FullName, info.ToString());
    }

    /// <summary>
    /// Stops the remoting channel and the HTTP listener first, so no new requests arrive while
    /// tuners are disposed. Each step is null- or count-guarded, so a second call only repeats the
    /// recorder stop when the recorder is enabled.
    /// </summary>
    public void Dispose()
    {
      #region Release Stream Listener
      if(channel_ != null) {
        // Nulling the fields after release keeps a repeated Dispose from touching the channel or
        // the listener again.
        channel_.StopListening(null);
        ChannelServices.UnregisterChannel(channel_);
        channel_ = null;
      }
      if(listener_ != null) {
        listener_.Stop();
        listener_.Close();
        listener_ = null;
      }
      #endregion
      StringBuilder info = new StringBuilder();
      #region Release Stream Tuners
      // Tuners are disposed before the dictionaries are cleared, so streaming threads still
      // holding a tuner see it disposed rather than missing.
      if(tuners_.Count > 0) {
        foreach(ITuner tuner in tuners_.Values) {
          tuner.Dispose();
        }
        tuners_.Clear();
        tunerFacades_.Clear();
        remoteTuners_ = null;
        info.Append("Stream devices stopped and released.\r\n");
      }
      #endregion
      #region Release Recorder
      if(enableRecorder_) {
        recorderManager_.Stop();
        info.Append("Recorder stopped.\r\n");
      }
      #endregion
      if(firewall_ != null) {
        firewall_.Dispose();
        firewall_ = null;
        info.Append("Windows firewall closed.\r\n");
      }
      // Logs only when something was actually released.
      if(info.Length > 0) {
        Logger.Write(info.ToString());
      }
    }

    /// <summary>
    /// Requires the listener to be started before BeginGetContext is armed. Each AcceptEntry
    /// re-arms the next accept, so one call here starts the accept chain. The remoting channel
    /// starts last.
    /// </summary>
    public void Start()
    {
      listener_.Start();
      listener_.BeginGetContext(AcceptEntry, null);
      if(enableRecorder_) {
        recorderManager_.Start();
      }
      channel_.StartListening(null);
    }

    /// <summary>
    /// Stopping the listener makes the pending accept complete with an exception that AcceptEntry
    /// swallows, which ends the accept chain until Start arms it again.
    /// </summary>
    public void Stop()
    {
      channel_.StopListening(null);
      listener_.Stop();
      if(enableRecorder_) {
        recorderManager_.Stop();
      }
    }

    /// <summary>
    /// Writes a plain-text UTF-8 reply with an exact Content-Length. It ignores every exception,
    /// because the client may already be gone, and callers still close the response themselves
    /// afterward.
    /// </summary>
    private void SendMessage(HttpListenerResponse response, HttpStatusCode statusCode, string format, params object[] args)
    {
      try {
        byte[] message = Encoding.UTF8.GetBytes(String.Format(format, args));
        response.StatusCode = (int)statusCode;
        response.ContentEncoding = Encoding.UTF8;
        response.ContentLength64 = message.Length;
        response.ContentType = "text/plain";
        response.KeepAlive = false;
        response.AddHeader("Server", GetType().Assembly.FullName);
        response.AddHeader("Pragma", "no-cache");
        response.AddHeader("Cache-Control", "no-cache, no-store, must-revalidate");
        // Disposing the output stream completes the response body. A later Response.Close by the
        // caller finds it already finished.
        using(Stream output = response.OutputStream) {
          output.Write(message, 0, message.Length);
          output.Close();
        }
      }
      catch {
      }
    }

    /// <summary>
    /// Runs once per incoming request on the listener's callback. A path passing the character,
    /// ".." and "//" checks is tried first as a local file under the web root, then as a tuner
    /// stream. Anything else gets a 404.
    /// </summary>
    private void AcceptEntry(IAsyncResult ar)
    {
      try {
        HttpListenerContext context = listener_.EndGetContext(ar);
        // Re-armed immediately, before any work on this request, so the next client is accepted
        // while this one is dispatched.
        listener_.BeginGetContext(AcceptEntry, null);
        string path = context.Request.Url.AbsolutePath;
        if(path.IndexOfAny(invalidPathChars_) == -1 && path.IndexOf("..") == -1 && path.IndexOf("//") == -1) {
          // Check a local file
          string localFile = path.Substring(streamBasePath_.Length).Replace('/', '\\');
          if(localFile.StartsWith("\\")) {
            localFile = localFile.Substring(1);
          }
          if(localFile.Length == 0) {
            localFile = "Default.dpr";
          }
          string localPath = Path.Combine(localWebServerRootPath_, localFile);
          // A file under the web root takes priority over a tuner stream with the same path, but
          // only while the local web server is enabled.
          if(enableLocalWebServer_ && File.Exists(localPath)) {
            ThreadPool.QueueUserWorkItem(LocalWebServerWorkItemEntry, new KeyValuePair<HttpListenerContext,string>(context, localPath));
          }
          else {
            // Check a tuner stream
            ITuner tuner = null;
            if(tuners_.TryGetValue(path, out tuner)) {
              // Streams run an endless send loop, so each one gets its own thread instead of
              // holding a pool thread. Local files use the pool because they finish.
              Thread thread = new Thread(StreamingThreadEntry);
              thread.Start(new KeyValuePair<HttpListenerContext,ITuner>(context, tuner));
            }
            else {
              SendMessage(context.Response, HttpStatusCode.NotFound, "File \"{0}\" not found.", path);
              context.Response.Close();
            }
          }
        }
        else {
          SendMessage(context.Response, HttpStatusCode.NotFound, "File \"{0}\" not found.", path);
          context.Response.Close();
        }
      }
      catch(HttpListenerException) {
      }
      catch(ObjectDisposedException) {
      }
      catch(Exception ex) {
        Logger.Write(TraceType.Error, ex);
      }
    }

    /// <summary>
    /// Serves one client of one tuner. It tunes and builds a queue from the query string, sends the
    /// stream headers, registers the end point with the tuner's facade and then copies queued data
    /// until the connection or queue fails. The finally block always closes the response, disposes
    /// the queue and releases a channel lock if one was taken.
    /// </summary>
    private void StreamingThreadEntry(object argument)
    {
      KeyValuePair<HttpListenerContext,ITuner> parameter = (KeyValuePair<HttpListenerContext,ITuner>)argument;
      string path = parameter.Key.Request.Url.AbsolutePath;
      Remoting.IStreamEndPoint endPoint = new StreamEndPoint(parameter.Key.Request.RemoteEndPoint);
      Thread.CurrentThread.Name = String.Format("Stream sender: {0}", endPoint);
      Guid lockedGuid = Guid.Empty;
      IDataQueue queue = null;
      try {
        try {
          int maxQueueSize;
          int serviceId;
          int programId;
          try {
            #region Create Tuner Queue
            string tuningSpaceString = parameter.Key.Request.QueryString["tuningSpace"];
            string channelString = parameter.Key.Request.QueryString["channel"];
            string serviceIdString = parameter.Key.Request.QueryString["serviceID"];
            string programIdString = parameter.Key.Request.QueryString["programID"];
            string maxQueueSizeString = parameter.Key.Request.QueryString["maxQueueSize"];
            string lockedString = parameter.Key.Request.QueryString["locked"];
            StringBuilder info = new StringBuilder();
            info.AppendFormat("Stream connected: {0}", endPoint);
            // Both tuningSpace and channel must be present to retune. Otherwise the tuner keeps
            // its current channel. "locked" uses Boolean.Parse, so "true" or "false" in any case
            // is accepted, and other text throws FormatException.
            if(!String.IsNullOrEmpty(tuningSpaceString) && !String.IsNullOrEmpty(channelString)) {
              int tuningSpace = int.Parse(tuningSpaceString, CultureInfo.InvariantCulture);
              int channel = int.Parse(channelString, CultureInfo.InvariantCulture);
              if(!String.IsNullOrEmpty(lockedString)) {
                bool isLocked = Boolean.Parse(lockedString);
                if(isLocked) {
                  // The returned Guid records ownership of the lock. It is passed as a flag to
                  // CreateQueue and released by Unlock in the outer finally.
                  lockedGuid = parameter.Value.SetChannelWithLock(tuningSpace, channel, 0);
                  info.AppendFormat("\r\nTuning space: {0}-{1} (Locked)", tuningSpace, channel);
                }
                else {
                  parameter.Value.SetChannel(tuningSpace, channel, 0);
                  info.AppendFormat("\r\nTuning space: {0}-{1}", tuningSpace, channel);
                }
              }
              else {
                parameter.Value.SetChannel(tuningSpace, channel, 0);
                info.AppendFormat("\r\nTuning space: {0}-{1}", tuningSpace, channel);
              }
            }
            // Defaults when the parameters are absent: service ID 0, program ID -1 and a 10 MB
            // queue. The two IDs accept -1 or more.
            serviceId = 0;
            programId = -1;
            maxQueueSize = 10;
            if(!String.IsNullOrEmpty(serviceIdString)) {
              serviceId = int.Parse(serviceIdString, CultureInfo.InvariantCulture);
              if(serviceId < -1) {
                throw new ArgumentException("Invalid service ID: ID=" + serviceId);
              }
              info.AppendFormat("\r\nService ID: {0}", serviceId);
            }
            if(!String.IsNullOrEmpty(programIdString)) {
              programId = int.Parse(programIdString, CultureInfo.InvariantCulture);
              if(programId < -1) {
                throw new ArgumentException("Invalid program ID: ID=" + programId);
              }
              info.AppendFormat("\r\nProgram ID: {0}", programId);
            }
            if(!String.IsNullOrEmpty(maxQueueSizeString)) {
              maxQueueSize = int.Parse(maxQueueSizeString, CultureInfo.InvariantCulture);
              // Accepts 1 to 100 MB. For example, maxQueueSize=25 gives 25 * 1024 * 1024 =
              // 26,214,400 bytes in CreateQueue. The maximum, 104,857,600, still fits in an int.
              if(maxQueueSize <= 0 || maxQueueSize > 100) {
                throw new ArgumentException("Invalid max queue size: Size=" + maxQueueSize);
              }
              info.AppendFormat("\r\nMax queue size: {0} MB", maxQueueSize);
            }
            queue = parameter.Value.CreateQueue(serviceId, programId, (maxQueueSize * 1024 * 1024), (lockedGuid != Guid.Empty));
            Logger.Write(info.ToString());
            #endregion
          }
          catch(Exception ex) {
            // Any parse or tuning failure answers with 500 and the exception type and message. The
            // rethrow then reaches the outer catch, which logs it as an error.
            SendMessage(parameter.Key.Response, HttpStatusCode.InternalServerError, "{0}: {1}", ex.GetType().Name, ex.Message);
            throw;
          }
          parameter.Key.Response.StatusCode = (int)HttpStatusCode.OK;
          parameter.Key.Response.ContentType = streamContentType_;
          parameter.Key.Response.KeepAlive = false;
          parameter.Key.Response.AddHeader("Server", GetType().Assembly.FullName);
          parameter.Key.Response.AddHeader("Pragma", "no-cache");
          parameter.Key.Response.AddHeader("Cache-Control", "no-cache, no-store, must-revalidate");
          // Reports the client's own address and port back to it, along with the assembly names
          // and tuner device name.
          parameter.Key.Response.AddHeader("X-IPAddress", parameter.Key.Request.RemoteEndPoint.Address.ToString());
          parameter.Key.Response.AddHeader("X-Port", parameter.Key.Request.RemoteEndPoint.Port.ToString());
          parameter.Key.Response.AddHeader("X-Interfaces", typeof(ITuner).Assembly.FullName);
          parameter.Key.Response.AddHeader("X-InteropServices", typeof(TunerFactory).Assembly.FullName);
          parameter.Key.Response.AddHeader("X-TunerDevice", parameter.Value.DeviceName);
          using(Stream output = parameter.Key.Response.OutputStream) {
            // The lock serializes end-point registration across all streaming threads, since they
            // share one facade per path.
            lock(tunerFacades_) {
              tunerFacades_[path].AddEndPoint(endPoint, queue);
            }
            try {
              // Has no normal exit. It ends only when Dequeue or Write throws, for example when
              // the client disconnects, and the finally removes the end point from the facade.
              for(;;) {
                using(ITsData data = queue.Dequeue()) {
                  // Called for every chunk written, so the state is re-asserted for as long as
                  // data flows to a client.
                  ExecutionStateController.SetState(ExecutionState.SystemRequired);
                  output.Write(data.Data, 0, data.Size);
                }
              }
            }
            finally {
              lock(tunerFacades_) {
                tunerFacades_[path].RemoveEndPoint(endPoint);
              }
            }
          }
        }
        catch(HttpListenerException) {
          // A client hanging up surfaces as one of these two exceptions and is logged as an
          // ordinary close, not an error.
          Logger.Write("Connection closed: {0}", endPoint);
        }
        catch(ObjectDisposedException) {
          Logger.Write("Connection closed: {0}", endPoint);
        }
        catch(Exception ex) {
          Logger.Write(TraceType.Error, ex);
        }
      }
      finally {
        try {
          // Close may throw when the client has already gone away. The exception is ignored so the
          // queue and lock are still released.
          parameter.Key.Response.Close();
        }
        catch {
        }
        if(queue != null) {
          queue.Dispose();
        }
        if(lockedGuid != Guid.Empty) {
          parameter.Value.Unlock(lockedGuid);
        }
      }
    }

    /// <summary>
    /// Builds a fresh tree for each rendered page from live state: an Environments node, one Tuner
    /// node per stream path and a Recorder node with storages and registered entries. Values such
    /// as SignalLevel, Channel and free space are therefore read at request time.
    /// </summary>
    private DynamicPresentationRenderer CreateDynamicPresentationRenderer()
    {
      DynamicPresentationRenderer renderer = new DynamicPresentationRenderer("Information", "Node");
      {
        EnvironmentValue environment = new EnvironmentValue("Environments");
        environment.Add(new EnvironmentValue("ServerName", externalAddresses_[0]));
        environment.Add(new EnvironmentValue("RemoteControlUrl", remoteControlUrl_.ToString()));
        environment.Add(new EnvironmentValue("OsVersion", Environment.OSVersion.VersionString));
        environment.Add(new EnvironmentValue("ProcessorCount", Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture)));
        environment.Add(new EnvironmentValue("WorkingSet", Environment.WorkingSet.ToString(CultureInfo.InvariantCulture)));
        environment.Add(new EnvironmentValue("NetCLR", Environment.Version.ToString()));
        environment.Add(new EnvironmentValue("mscorlib", typeof(Object).Assembly.FullName));
        environment.Add(new EnvironmentValue("Interfaces", typeof(ITuner).Assembly.FullName));
        environment.Add(new EnvironmentValue("InteropServices", typeof(TunerFactory).Assembly.FullName));
        environment.Add(new EnvironmentValue("StreamService", GetType().Assembly.FullName));
        environment.Add(new EnvironmentValue("DateTime", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
        renderer.Add(environment);
      }
      {
        EnvironmentValue tuners = new EnvironmentValue("Tuners");
        foreach(KeyValuePair<string,ITuner> kv in tuners_) {
          EnvironmentValue current = new EnvironmentValue("Tuner");
          current.Add(new EnvironmentValue("TunerName", kv.Value.TunerName));
          current.Add(new EnvironmentValue("DeviceID", kv.Value.DeviceID.ToString(CultureInfo.InvariantCulture)));
          current.Add(new EnvironmentValue("DeviceName", kv.Value.DeviceName));
          current.Add(new EnvironmentValue("EmmProcess", kv.Value.EnableEmmProcess.ToString()));
          current.Add(new EnvironmentValue("LnbPower", kv.Value.EnableLnbPower.ToString()));
          current.Add(new EnvironmentValue("SignalLevel", kv.Value.SignalLevel.ToString(CultureInfo.InvariantCulture)));
          current.Add(new EnvironmentValue("TuningSpace", kv.Value.TuningSpace.ToString(CultureInfo.InvariantCulture)));
          current.Add(new EnvironmentValue("Channel", kv.Value.Channel.ToString(CultureInfo.InvariantCulture)));
          current.Add(new EnvironmentValue("IsLocked", kv.Value.IsLocked.ToString(CultureInfo.InvariantCulture)));
          current.Add(new EnvironmentValue("StreamUrl", kv.Key));
          tuners.Add(current);
        }
        renderer.Add(tuners);
      }
      {
        EnvironmentValue recorder = new EnvironmentValue("Recorder");
        recorder.Add(new EnvironmentValue("Enable", enableRecorder_.ToString()));
        {
          EnvironmentValue storages = new EnvironmentValue("Storages");
          foreach(string storageId in recorderManager_.StorageIDs) {
            EnvironmentValue current = new EnvironmentValue("Storage");
            current.Add(new EnvironmentValue("StorageID", storageId));
            // Free space is shown in MiB by integer division. For example, 5,368,709,120 bytes
            // gives 5120.
            current.Add(new EnvironmentValue("FreeSpace", (recorderManager_.GetCurrentSpaces(storageId) / 1024 / 1024).ToString(CultureInfo.InvariantCulture)));
            storages.Add(current);
          }
          recorder.Add(storages);
        }
        {
          EnvironmentValue entries = new EnvironmentValue("Entries");
          foreach(IRegisteredProgram program in recorderManager_) {
            EnvironmentValue current = new EnvironmentValue("Entry");
            current.Add(new EnvironmentValue("RegisteredID", program.RegisteredID.ToString()));
            current.Add(new EnvironmentValue("RegisteredTime", program.RegisteredTime.ToString("yyyy/MM/dd HH:mm:ss")));
            current.Add(new EnvironmentValue("FileName", program.FileName));
            current.Add(new EnvironmentValue("StartTime", program.StartTime.ToString("yyyy/MM/dd HH:mm:ss")));
            current.Add(new EnvironmentValue("EndTime", program.EndTime.ToString("yyyy/MM/dd HH:mm:ss")));
            current.Add(new EnvironmentValue("TuningSpace", program.TuningSpace.ToString(CultureInfo.InvariantCulture)));
            current.Add(new EnvironmentValue("Channel", program.Channel.ToString(CultureInfo.InvariantCulture)));
            current.Add(new EnvironmentValue("ServiceID", program.ServiceID.ToString(CultureInfo.InvariantCulture)));
            current.Add(new EnvironmentValue("TunerStreamUrl", program.TunerStreamUrl.ToString()));
            current.Add(new EnvironmentValue("StorageID", program.StorageID));
            // Recording status is looked up per entry by its registered ID rather than read from
            // the entry itself.
            current.Add(new EnvironmentValue("RecordingStatus", recorderManager_.GetRecordingStatus(program.RegisteredID).ToString()));
            entries.Add(current);
          }
          recorder.Add(entries);
        }
        renderer.Add(recorder);
      }
      return renderer;
    }

    /// <summary>
    /// Serves one file from the web root on a pool thread. A ".dpr" file is rendered as a template
    /// against CreateDynamicPresentationRenderer's tree, and any other file is copied raw. The
    /// finally block always closes the response and the file.
    /// </summary>
    private void LocalWebServerWorkItemEntry(object argument)
    {
      KeyValuePair<HttpListenerContext,string> parameter = (KeyValuePair<HttpListenerContext,string>)argument;
      string path = parameter.Key.Request.Url.AbsolutePath;
      string filePath = parameter.Value;
      Remoting.IStreamEndPoint endPoint = new StreamEndPoint(parameter.Key.Request.RemoteEndPoint);
      try {
        // A pool thread that has served a request before may already carry a name, which cannot be set again.
        Thread.CurrentThread.Name = String.Format("Local web server: {0}", endPoint);
      }
      catch(InvalidOperationException) {
      }
      Stream source = null;
      try {
        try {
          try {
            // Opened read-only with FileShare.Read so other readers are not blocked. A failure
            // answers with 500 and is rethrown to the error logger.
            source = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
          }
          catch(Exception ex) {
            SendMessage(parameter.Key.Response, HttpStatusCode.InternalServerError, "{0}: {1}", ex.GetType().Name, ex.Message);
            throw;
          }
          parameter.Key.Response.StatusCode = (int)HttpStatusCode.OK;
          parameter.Key.Response.KeepAlive = false;
          parameter.Key.Response.AddHeader("Server", GetType().Assembly.FullName);
          parameter.Key.Response.AddHeader("Pragma", "no-cache");
          parameter.Key.Response.AddHeader("Cache-Control", "no-cache, no-store, must-revalidate");
          string extension = Path.GetExtension(filePath);
          string contentType = ContentTypeMapper.Map(extension);
          // Extensions the mapper does not know are sent as octet-stream with an attachment
          // disposition. For example, "data.bin" downloads as data.bin.
          if(!String.IsNullOrEmpty(contentType)) {
            parameter.Key.Response.ContentType = contentType;
          }
          else {
            parameter.Key.Response.ContentType = ContentTypeMapper.OctetStream;
            parameter.Key.Response.AddHeader("Content-Disposition", String.Format("attachment; filename=\"{0}\"", Path.GetFileName(filePath)));
          }
          Logger.Write("Send local file: {0}\r\nFile path: {1}\r\nFile length: {2}", endPoint, filePath, source.Length);
          using(Stream output = parameter.Key.Response.OutputStream) {
            // Matches ".dpr" case-insensitively, so "Default.DPR" is also rendered rather than
            // copied.
            if(String.Compare(extension, ".dpr", true) == 0) {
              DynamicPresentationRenderer renderer = CreateDynamicPresentationRenderer();
              renderer.Render(source, output);
            }
            else {
              // Copies in 1 MiB chunks until Read returns 0 at end of file.
              byte[] buff = new byte[1024 * 1024];
              for(;;) {
                int read = source.Read(buff, 0, buff.Length);
                if(read == 0) {
                  break;
                }
                output.Write(buff, 0, read);
              }
            }
            output.Close();
          }
        }
        catch(HttpListenerException) {
          Logger.Write("Connection closed: {0}", endPoint);
        }
        catch(ObjectDisposedException) {
          Logger.Write("Connection closed: {0}", endPoint);
        }
        catch(Exception ex) {
          Logger.Write(TraceType.Error, ex);
        }
      }
      finally {
        try {
          // Close is guarded because the client may have disconnected already. The file stream is
          // closed afterward regardless.
          parameter.Key.Response.Close();
        }
        catch {
        }
        if(source != null) {
          source.Close();
        }
      }
    }
  }
}
