// Creates, through /parse/schemas and the master key, the classes and fields that queries filter on with
// $ne / $nin (WhereNotEqualTo / WhereNotContainedIn). On PostgreSQL such a constraint on a column that does
// not exist yet matches nothing. Idempotent: adds only what is missing.
const SCHEMA = {
  JobCards: { DeletedRecord: 'Boolean' },            // JobCardsDataService
  EmployeeActivities: { DeletedRecord: 'Boolean' },  // EmployeeActivitiesDataService
  DeviceDetails: { HideInDashboard: 'Boolean' },     // DeviceRecordsDataService.GetAllDevicesForDashboard
  ServerJobsScheduled: { JobGroup: 'String' },       // ServerJobsDataService
};

const base = process.env.PARSE_SERVER_URL || `http://127.0.0.1:${process.env.PARSE_PORT || '61337'}/parse`;
const headers = {
  'X-Parse-Application-Id': process.env.PARSE_APP_ID || 'OBREREN',
  'X-Parse-Master-Key': process.env.PARSE_MASTER_KEY || 'OBREREN-master',
  'Content-Type': 'application/json',
};

async function call(method, path, body) {
  const res = await fetch(base + path, { method, headers, body: body && JSON.stringify(body) });
  return { status: res.status, json: await res.json() };
}

(async () => {
  const all = await call('GET', '/schemas');
  if (all.status !== 200) throw new Error(`schemas: ${JSON.stringify(all.json)}`);
  for (const [className, wanted] of Object.entries(SCHEMA)) {
    const cur = all.json.results.find(s => s.className === className);
    const have = cur ? cur.fields : null;
    const fields = {};
    for (const [name, type] of Object.entries(wanted)) {
      if (!have || !have[name]) fields[name] = { type };
    }
    if (!Object.keys(fields).length) continue;
    const r = await call(have ? 'PUT' : 'POST', `/schemas/${className}`, { className, fields });
    if (r.status !== 200) throw new Error(`schema ${className}: ${JSON.stringify(r.json)}`);
  }
  console.log(`schema: ${Object.keys(SCHEMA).join(', ')} ok`);
})().catch(e => { console.error(e.message || e); process.exit(1); });
