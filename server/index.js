// Parse Server for OBREREN Mobile: loopback only, PostgreSQL, files on disk under server/data/files.
// Started by start.sh; settings come from the environment (defaults below).
const fs = require('fs');
const path = require('path');

// FSFilesAdapter writes to ./files and parse-server's first logger to ./logs, so work inside server/data.
const dataDir = path.join(__dirname, 'data');
fs.mkdirSync(dataDir, { recursive: true });
process.chdir(dataDir);

const { ParseServer } = require('parse-server');
const FSFilesAdapter = require('@parse/fs-files-adapter');
const env = process.env;
const port = parseInt(env.PARSE_PORT || '61337', 10);
const url = `http://127.0.0.1:${port}/parse`;

ParseServer.startApp({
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
})
  .then(() => console.log(`parse-server ready on ${url}`))
  .catch(e => { console.error('parse-server failed to start', e); process.exit(1); });
