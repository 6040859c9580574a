// Stand-in for the game's chat server: a socket.io server with numbered chat rooms per app and
// domain, speaking the events that HSChatManager (src/Melsanor/HSChatManager.cs) expects. Every
// scalar is sent as a JSON string, since the client reads `.str`.
// Usage: node server.js [port] [channel size]   (or CHAT_SERVER_PORT, CHAT_CHANNEL_SIZE; port 0
// picks a free one; the channel size is the game's chat_max_user_in_channel, 50, unless given).
// Listens on 127.0.0.1 only and prints "chat server listening on 127.0.0.1:<port>" once ready.
// "open" is not sent: the client raises it itself when its connection opens.
const http = require("http");
const { Server } = require("socket.io");

const port = Number(process.argv[2] || process.env.CHAT_SERVER_PORT || 3000);
const roomCapacity = Number(process.argv[3] || process.env.CHAT_CHANNEL_SIZE || 50);
const httpServer = http.createServer();
const io = new Server(httpServer);

function roomSize(name) {
	const members = io.of("/").adapter.rooms.get(name);
	return members ? members.size : 0;
}

function enter(socket, room) {
	const d = socket.data;
	if (!room) {
		// No room asked: the first numbered room with space.
		let n = 1;
		while (roomSize(`${d.appName}::${d.domain}::${String(n).padStart(4, "0")}`) >= roomCapacity) n++;
		room = String(n).padStart(4, "0");
	}
	leave(socket);
	d.room = `${d.appName}::${d.domain}::${room}`;
	socket.join(d.room);
	socket.emit("join", { room: d.room });
	const members = [];
	for (const id of io.of("/").adapter.rooms.get(d.room)) {
		const s = io.of("/").sockets.get(id);
		members.push({ identifier: s.data.identifier, name: s.data.name });
	}
	socket.emit("members", { members });
}

function leave(socket) {
	const d = socket.data;
	if (!d.room) return;
	socket.leave(d.room);
	socket.to(d.room).emit("left", { identifier: d.identifier, name: d.name });
	d.room = null;
}

io.on("connection", (socket) => {
	socket.data = { appName: "", domain: "", identifier: "", name: "", room: null };

	socket.on("join", (msg) => {
		msg = msg || {};
		Object.assign(socket.data, {
			appName: String(msg.appName || ""), domain: String(msg.domain || ""),
			identifier: String(msg.identifier || ""), name: String(msg.name || ""),
		});
		enter(socket, msg.room ? String(msg.room) : null);
	});

	socket.on("moveRoom", (msg) => enter(socket, msg && msg.room ? String(msg.room) : null));

	socket.on("chat", (msg) => {
		// A socket in no room has no one to talk to: its chat is dropped.
		if (!socket.data.room || !msg) return;
		io.to(socket.data.room).emit("chat", {
			msg: String(msg.msg || ""), identifier: socket.data.identifier, name: socket.data.name,
			metadata: msg.metadata || {},
		});
	});

	socket.on("disconnect", () => leave(socket));
});

httpServer.listen(port, "127.0.0.1", () => {
	console.log(`chat server listening on 127.0.0.1:${httpServer.address().port}`);
});
