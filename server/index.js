// Parse Server for OBREREN Mobile: loopback only, PostgreSQL, files on disk under server/data/files.
// Started by start.sh; settings come from the environment (defaults below).
// The port speaks http and https (certificate from start.sh): callers that rewrite file URLs from http: to https:
// (BiometricsDataService.DownloadTemplatesForBiometricDetailsObject) reach the same server.
const fs = require('fs');
const path = require('path');
const net = require('net');
const http = require('http');
const https = require('https');
const express = require('express');

// FSFilesAdapter writes to ./files and parse-server's first logger to ./logs, so work inside server/data.
const dataDir = process.env.SERVER_DATA || path.join(__dirname, 'data');
fs.mkdirSync(dataDir, { recursive: true });
process.chdir(dataDir);

const { ParseServer } = require('parse-server');
const FSFilesAdapter = require('@parse/fs-files-adapter');
const env = process.env;
const port = parseInt(env.PARSE_PORT || '61337', 10);
const url = `http://127.0.0.1:${port}/parse`;

const tls = { key: fs.readFileSync(path.join(dataDir, 'tls', 'key.pem')), cert: fs.readFileSync(path.join(dataDir, 'tls', 'cert.pem')) };

const api = new ParseServer({
  appId: env.PARSE_APP_ID || 'OBREREN',
  masterKey: env.PARSE_MASTER_KEY || 'OBREREN-master',
  databaseURI: `postgres://postgres@127.0.0.1:${env.PG_PORT || '55432'}/parse`,
  host: '127.0.0.1',
  port,
  mountPath: '/parse',
  serverURL: url,
  publicServerURL: url,
  filesAdapter: new FSFilesAdapter(),
  fileUpload: { enableForPublic: true, enableForAnonymousUser: true, enableForAuthenticatedUser: true },
  allowClientClassCreation: true,
  allowCustomObjectId: true,
  requestComplexity: { includeDepth: 10, includeCount: 200 },
  logsFolder: path.join(dataDir, 'logs'),
  logLevel: env.PARSE_LOG_LEVEL || 'warn',
});

api.start()
  .then(() => {
    const app = express();
    app.use('/parse', api.app);
    const plain = http.createServer(app), secure = https.createServer(tls, app);
    // A TLS connection opens with a handshake record (first byte 0x16); anything else is plain http.
    net.createServer(socket => {
      socket.on('error', () => socket.destroy());
      socket.once('data', first => {
        socket.pause();
        socket.unshift(first);
        (first[0] === 0x16 ? secure : plain).emit('connection', socket);
        process.nextTick(() => socket.resume());
      });
    }).listen(port, '127.0.0.1', () => console.log(`parse-server ready on ${url} (and https on the same port)`));
  })
  .catch(e => { console.error('parse-server failed to start', e); process.exit(1); });
