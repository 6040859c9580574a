using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using SocketIO;

namespace Melsanor
{
// The chat's socket.io client (not a component: HSChatManager drives it from its own Update).
// The protocol is SocketIOClient's; events arrive on its threads, are queued, and are handed to
// the handlers on the main thread in Update(). The server address is the setting CHAT_SERVER_URL.
public class SSChatCompo {
    public class Link {
        internal SocketIOClient.SocketIO io;
        public bool IsConnected { get { return io != null && io.Connected; } }   // transport alive
    }

    public string url;
    public Link socket = new Link();

    bool _connected = false;            // session wanted: from Connect() until Close()
    Task _sending = Task.CompletedTask; // connect and emits, run one after another
    readonly object _lock = new object();
    readonly Queue<SocketIOEvent> _received = new Queue<SocketIOEvent>();
    readonly Dictionary<string, List<Action<SocketIOEvent>>> _handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

    public bool IsConnected { get { return _connected; } }

    public void Init() {
        url = Environment.GetEnvironmentVariable("CHAT_SERVER_URL") ?? "http://127.0.0.1:3000";
        Connect();  // as the plugin's autoConnect: the "open" it raises starts HSChatManager's auto-join
    }

    public void Connect() {
        Close();
        _connected = true;
        SocketIOClient.SocketIO io = new SocketIOClient.SocketIO(new Uri(url));
        io.OnAny((name, ctx) => { Receive(io, name, ctx.RawText); return Task.CompletedTask; });
        io.OnConnected += (s, e) => Receive(io, "open", null);    // raised by the client, as the plugin does
        io.OnDisconnected += (s, reason) => Receive(io, "close", null);
        io.OnError += (s, e) => Receive(io, "error", null);
        io.OnReconnectError += (s, e) => Receive(io, "error", null);
        socket.io = io;
        _sending = io.ConnectAsync().ContinueWith(t => { if (t.IsFaulted) Receive(io, "error", null); });
    }

    // Events of the closed link that are not handed out yet are dropped with it.
    public void Close() {
        _connected = false;
        SocketIOClient.SocketIO io = socket.io;
        socket.io = null;
        lock (_lock) {
            _received.Clear();
        }
        if (io != null) {
            _sending = _sending.ContinueWith(t => io.DisconnectAsync()).Unwrap().ContinueWith(t => io.Dispose());
        }
    }

    public void Emit(string ev, JSONObject data) {
        SocketIOClient.SocketIO io = socket.io;
        if (io == null) {
            return;
        }
        JsonElement payload = JsonSerializer.Deserialize<JsonElement>(data.ToString());
        _sending = _sending.ContinueWith(t => io.Connected ? io.EmitAsync(ev, new object[] { payload }) : Task.CompletedTask).Unwrap();
    }

    public void On(string ev, Action<SocketIOEvent> callback) {
        if (!_handlers.ContainsKey(ev)) {
            _handlers[ev] = new List<Action<SocketIOEvent>>();
        }
        _handlers[ev].Add(callback);
    }

    public void Off(string ev, Action<SocketIOEvent> callback) {
        if (_handlers.ContainsKey(ev)) {
            _handlers[ev].Remove(callback);
        }
    }

    // Main thread: hands the events queued before this frame to their handlers (as the plugin's
    // Update: what arrives meanwhile waits for the next frame).
    public void Update() {
        SocketIOEvent[] events;
        lock (_lock) {
            events = _received.ToArray();
            _received.Clear();
        }
        foreach (SocketIOEvent e in events) {
            if (_handlers.ContainsKey(e.name)) {
                foreach (Action<SocketIOEvent> handler in _handlers[e.name].ToArray()) {
                    handler(e);
                }
            }
        }
    }

    // Reconnects a session that is wanted but whose link died; SocketIOClient pings on its own.
    public void VerifyingConnection() {
        if (_connected && !socket.IsConnected && _sending.IsCompleted) {
            Connect();
        }
    }

    // SocketIOClient's threads need no pausing; on resume a link lost meanwhile is reconnected.
    public void SuspendThread() {
    }

    public void ResumeThread() {
        VerifyingConnection();
    }

    public void OnDestroy() {
        Close();
        _handlers.Clear();
    }

    // SocketIOClient's threads: RawText is ["name", data?]. Events of a closed client are dropped.
    void Receive(SocketIOClient.SocketIO io, string name, string rawText) {
        if (socket.io != io) {
            return;
        }
        JSONObject data = null;
        if (rawText != null) {
            JsonElement args = JsonSerializer.Deserialize<JsonElement>(rawText);
            if (args.GetArrayLength() > 1) {
                data = new JSONObject(args[1].GetRawText());
            }
        }
        lock (_lock) {
            _received.Enqueue(new SocketIOEvent(name, data));
        }
    }
}
}
