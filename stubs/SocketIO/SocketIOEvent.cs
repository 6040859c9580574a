// Stand-in for SocketIO.SocketIOEvent of the unity-socket.io plugin: an event name and its JSON payload.
namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name;
		public JSONObject data;

		public SocketIOEvent(string name, JSONObject data) { this.name = name; this.data = data; }
	}
}
