// Stand-in for the maker's patch server (the CMS) that SSUnityGamePatcherDummyImpl and LoginManager
// talk to. It serves, over HTTP on 127.0.0.1 only:
//   /version/<cmsId>_<device>  -> {"listdata":{"url":"<public>/list/<cmsId>_<device>"}}
//   /list/<anything>           -> {"data":{"file":[{name,url,md5,size,version}, ...]}} for every file
//                                 in the data folder, the md5 computed from the file as it is now
//   /files/<name>              -> the file's bytes
// The urls it hands out use the public host name the game knows (default http://patch.example);
// the engine stand-in's WWW maps that name to this server (UNITY_HOST_MAP).
// Usage: node server.js --dir <data folder> [--port 8765] [--public http://patch.example]
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');

function arg(name, fallback) {
  const i = process.argv.indexOf('--' + name);
  return i >= 0 && i + 1 < process.argv.length ? process.argv[i + 1] : fallback;
}

const dir = path.resolve(arg('dir', 'build/patch'));
const port = parseInt(arg('port', process.env.PATCH_SERVER_PORT || '8765'), 10);
const publicUrl = arg('public', 'http://patch.example').replace(/\/$/, '');

function listFiles() {
  return fs.readdirSync(dir).filter((n) => fs.statSync(path.join(dir, n)).isFile()).sort().map((name) => {
    const bytes = fs.readFileSync(path.join(dir, name));
    return {
      name,
      url: `${publicUrl}/files/${encodeURIComponent(name)}`,
      md5: crypto.createHash('md5').update(bytes).digest('hex'),
      size: bytes.length,
      version: 1,
    };
  });
}

function send(res, status, type, body) {
  res.writeHead(status, { 'Content-Type': type, 'Content-Length': Buffer.byteLength(body) });
  res.end(body);
}

const server = http.createServer((req, res) => {
  const url = decodeURIComponent(req.url.split('?')[0]);
  const parts = url.split('/').filter(Boolean);
  try {
    if (parts.length === 2 && parts[0] === 'version') {
      return send(res, 200, 'application/json', JSON.stringify({ listdata: { url: `${publicUrl}/list/${encodeURIComponent(parts[1])}` } }));
    }
    if (parts.length === 2 && parts[0] === 'list') {
      return send(res, 200, 'application/json', JSON.stringify({ data: { file: listFiles() } }));
    }
    if (parts.length === 2 && parts[0] === 'files' && !parts[1].includes('..')) {
      const file = path.join(dir, parts[1]);
      if (fs.existsSync(file)) return send(res, 200, 'application/octet-stream', fs.readFileSync(file));
    }
    send(res, 404, 'text/plain', 'not found');
  } catch (e) {
    send(res, 500, 'text/plain', String(e));
  }
});

server.listen(port, '127.0.0.1', () => {
  console.log(`patch server on http://127.0.0.1:${server.address().port} serving ${dir}`);
});
