// Seed for the OBREREN test backend (plan: survey/jobs.md §5). Wipes every app class plus _User/_Session,
// then loads one company (CO1 "Demo Farms") with users, permissions, employees and records dated relative
// to today (D0, local time). Uses the Parse JS SDK that ships with parse-server and the master key.
// Users: manager/manager123 (full rights on North + South Farm), disabled/disabled123 (ProfileEnabled false),
// admin/admin123 (IsSpecialUser, §5.1 U2). A second company, Legacy Orchards (licence off), serves the library-only calls;
// viewer/viewer123 may only view attendance there.
const Parse = require('parse/node');

const env = process.env;
Parse.initialize(env.PARSE_APP_ID || 'OBREREN', undefined, env.PARSE_MASTER_KEY || 'OBREREN-master');
Parse.serverURL = env.PARSE_SERVER_URL || `http://127.0.0.1:${env.PARSE_PORT || '61337'}/parse`;
const MK = { useMasterKey: true };

// ---- helpers ----
const now = new Date();
const at = (day, h = 0, m = 0, s = 0) => new Date(now.getFullYear(), now.getMonth(), now.getDate() + day, h, m, s);
const ymd = d => `${d.getFullYear()}-${String(d.getMonth() + 1).padStart(2, '0')}-${String(d.getDate()).padStart(2, '0')}`;
const obj = (className, fields) => new Parse.Object(className, fields);
const saveAll = list => Parse.Object.saveAll(list, MK);
let count = 0;
async function make(className, rows) {
  const list = rows.map(r => obj(className, r));
  await saveAll(list);
  count += list.length;
  return list;
}

async function wipe() {
  const schemas = await Parse.Schema.all();
  for (const s of schemas) {
    if (!s.className.startsWith('_') || s.className === '_User' || s.className === '_Session') {
      await new Parse.Schema(s.className).purge();
    }
  }
}

async function user(username, password) {
  const u = new Parse.User({ username, password, email: `${username}@demo.local` });
  await u.save(null, MK);
  const acl = new Parse.ACL(u);
  acl.setPublicReadAccess(true);
  u.setACL(acl);
  await u.save(null, MK);
  count++;
  return u;
}

async function main() {
  await wipe();

  // ---- 5.1 company, business units, users ----
  const [CO1] = await make('ClientCompany', [{
    CompanyName: 'Demo Farms', ModuleStudents: true, ModuleTimeAndAttendance: true, ModuleActivities: true,
    LicenseEnabled: true,
  }]);
  const C = { BaseClientCompany: CO1 };
  const [BU_N, BU_S, BU_P] = await make('BusinessUnits', [
    { ...C, BUName: 'North Farm', Archived: false },
    { ...C, BUName: 'South Farm', Archived: false },
    { ...C, BUName: 'Packhouse', Archived: false },
  ]);
  const [LC1] = await make('ClientCompanyLicenseCounts', [{
    ...C, LicenseMonth: new Date(now.getFullYear(), now.getMonth(), 1), EmployeesHighest: 9, StudentsHighest: 2,
  }]);
  CO1.set({ BusinessUnits: [BU_N, BU_S, BU_P], LicenseCounts: LC1 });
  await CO1.save(null, MK);
  // A second company, licence off, that only the library calls see (company lists, other-company lookups).
  const [CO2] = await make('ClientCompany', [{
    CompanyName: 'Legacy Orchards', ModuleStudents: false, ModuleTimeAndAttendance: true, ModuleActivities: false,
    LicenseEnabled: false,
  }]);
  const [BU_X] = await make('BusinessUnits', [{ BaseClientCompany: CO2, BUName: 'Legacy Orchard', Archived: false }]);
  CO2.set('BusinessUnits', [BU_X]);
  await CO2.save(null, MK);

  const U1 = await user('manager', 'manager123');
  const U2 = await user('disabled', 'disabled123');
  const U3 = await user('admin', 'admin123');

  // ---- 5.2 masters ----
  const [OT1] = await make('OvertimeTypes', [{
    ...C, Name: 'OT 1.5', Description: 'Overtime at 1.5', RateMultiplier: 1.5, PAHOvertime: '',
  }]);
  const [RC_H, RC_SAL, RC_PIECE] = await make('EmployeeRateCodes', [
    ['HOURLY', 'HOURLY', 25, 25, false], ['SALARIED', 'SALARIED', 20000, 115, true], ['PIECE', 'ACTIVITY', 2, 25, false],
  ].map(([CodeName, MeasurementType, RateAmount, RateAmountHourly, ClockingNotRequired]) => ({
    ...C, CodeName, MeasurementType, RateAmount, RateAmountHourly, ClockingNotRequired, Archived: false,
    Description: CodeName, PAHEnterpriseCode: '', CPActivity: '', CPField: '',
  })));
  // Every day is a normal day so the dashboards give the same counts on any weekday or weekend.
  const days = {};
  for (const d of ['Monday', 'Tuesday', 'Wednesday', 'Thursday', 'Friday', 'Saturday', 'Sunday', 'PublicHoliday']) {
    days['NormalDay' + d] = d !== 'PublicHoliday';
    days['OvertimeType' + d] = OT1;
  }
  const [WS_STD, WS_OFF] = await make('EmployeeWorkSchedules', [['Standard', false], ['Office', true]]
    .map(([Name, ClockingNotRequired]) => ({
      ...C, ...days, Name, Description: Name + ' hours', NormalHours: 8, MaxWorkHours: 12, BreakMinutes: 30,
      ClockingTolerance: 15, ExpectedTimeTolerance: 'CLOCKING', ExpectedStartTime: at(0, 8), FlagFullDay: false,
      OvertimeAdjustLateOrEarly: false, OvertimeNotAllowed: false, DayShift: true, Archived: false, ClockingNotRequired,
    })));

  // Groups with the ids that AttendanceRecordsDataService.GetAllRecordsForGroups hard-codes.
  Parse.allowCustomObjectId = true;
  const groups = [['RMLyDVeG4e', 'General'], ['c2pwWYzbyF', 'Submitted Timesheets'], ['9S7CQMssDB', 'Team Leads']]
    .map(([id, Name]) => { const g = obj('Groups', { ...C, Name, Description: Name }); g.id = id; return g; });
  await saveAll(groups);
  Parse.allowCustomObjectId = false;
  count += groups.length;
  const [G_GEN, , G_LEAD] = groups;

  const [TEAM1] = await make('EmployeeTeams', [{ ...C, BusinessUnit: BU_N, TeamName: 'North Team' }]);
  const [JT_1] = await make('EmployeeJobTitles', [{ ...C, Name: 'General Worker' }]);

  const emp = (no, FirstName, LastName, BusinessUnit, rc, ws, extra = {}) => ({
    ...C, EmployeeNumber: no, EmployeeRef: no, FirstName, LastName, KnownAsName: FirstName, MiddleNames: '',
    BusinessUnit, RatesCode: rc, WorkSchedule: ws, ActiveEmployee: true, ArchivedEmployee: false, Archived: false,
    BiometricData: true, ClockingNotRequired: false, HideInClockingDashboard: false, HideInAttendanceDashboard: false,
    PositionType: 'WORKER', Gender: 'F', EmploymentStatus: 'EMPLOYED', EmploymentStart: at(-400), IsPermanent: true,
    Groups: [G_GEN], JobTitle: JT_1, IgnoreForLicenseCount: false, IgnoreForAlerts: false,
    LeaveBalanceAnnual: 15, LeaveBalanceSick: 10, LeaveBalanceFamily: 3, LeaveAllocationAnnual: 15,
    LeaveAllocationSick: 10, LeaveAllocationFamily: 3, ...extra,
  });
  const [EM0] = await make('Employee', [emp('M001', 'Mia', 'Manager', BU_N, RC_SAL, WS_OFF, { PositionType: 'BU MANAGER', Gender: 'F' })]);
  const M = { Manager: EM0 };
  const [E1, E2, E3, E4, E5, E6, E7, E8] = await make('Employee', [
    emp('E001', 'Sipho', 'Dlamini', BU_N, RC_H, WS_STD, { ...M, Gender: 'M', Groups: [G_GEN, G_LEAD], EmployeeTeam: TEAM1 }),
    emp('E002', 'Anna', 'Botha', BU_N, RC_H, WS_STD, { ...M, EmployeeTeam: TEAM1 }),
    emp('E003', 'Thabo', 'Nkosi', BU_N, RC_H, WS_STD, { ...M, Gender: 'M' }),
    emp('E004', 'Lerato', 'Mokoena', BU_S, RC_H, WS_STD, M),
    emp('E005', 'Pieter', 'Smit', BU_N, RC_H, WS_STD, { ...M, Gender: 'M', ActiveEmployee: false }),
    emp('E006', 'Naledi', 'Khumalo', BU_S, RC_SAL, WS_OFF, { ...M, ClockingNotRequired: true }),
    emp('E007', 'Johan', 'Venter', BU_S, RC_H, WS_STD, { ...M, Gender: 'M' }),
    emp('E008', 'Zanele', 'Mahlangu', BU_P, RC_H, WS_STD, M),
  ]);
  EM0.set('Manager', EM0);
  await EM0.save(null, MK);
  // Active but not enrolled yet (BiometricData false), in the other company so the dashboards do not count him.
  const [E9] = await make('Employee', [emp('E009', 'Ruan', 'Pretorius', BU_X, RC_H, WS_STD, {
    BaseClientCompany: CO2, Gender: 'M', BiometricData: false, Groups: [],
  })]);

  // ---- user details and permissions ----
  const ud = (u, ProfileName, extra) => ({
    UserId: u.id, ProfileLogin: u.get('username'), ProfileName, ProfileEmail: u.get('email'), ProfileEnabled: true,
    IsSpecialUser: false, BaseClientCompany: CO1, ImpersonatedCompany: CO1, AllowedClientCompanies: [CO1],
    LinkedEmployee: EM0, AllowedBusinessUnits: [BU_N, BU_S], AlertsBusinessUnits: [BU_N, BU_S],
    EscalationsBusinessUnits: [BU_N, BU_S], Notifications: [], CompanyPermissions: [],
    BusinessUnitPermissions: [], DashboardWorkforceFilterEnabled: true, MobileNumber: '+27000000001',
    Level1Access: 123456789, ...extra,
  });
  const [UD1, UD2, UD3] = await make('UserDetails', [
    ud(U1, 'Mia Manager', { AllowedClientCompanies: [CO1, CO2] }),
    ud(U2, 'Dirk Disabled', { ProfileEnabled: false, AllowedBusinessUnits: [BU_N], MobileNumber: '+27000000002', Level1Access: 0 }),
    ud(U3, 'Ada Admin', { IsSpecialUser: true, AllowedBusinessUnits: [BU_N, BU_S, BU_P], MobileNumber: '+27000000003', Level1Access: 0 }),
  ]);
  const companyLevels = {};
  for (let i = 1; i <= 10; i++) companyLevels['Level' + i] = 'Update';
  const [UCP1, UCP2] = await make('UserDetailsCompanyPermissions', [UD1, UD2].map(User => ({
    User, Company: CO1, RoleLevel: 1, ...companyLevels, Level11: true,
  })));
  const buLevels = {};
  for (const k of ['LevelSub1', 'LevelA1', 'LevelA2', 'LevelA3', 'LevelB1', 'LevelB2', 'LevelB3', 'LevelB4', 'LevelB5', 'LevelC1', 'LevelC2']) buLevels[k] = 'Update';
  const [UBP_N, UBP_S] = await make('UserDetailsBusinessUnitPermissions', [BU_N, BU_S].map(BusinessUnit => ({
    User: UD1, Company: CO1, BusinessUnit, ...buLevels,
    LevelSub2: true, LevelSub3: true, LevelSub4: 3, LevelSub5: true, LevelSub6: 'Alerts and Escalations',
  })));
  // In the other company the manager only enrols biometrics and reads alerts.
  const [UBP_X] = await make('UserDetailsBusinessUnitPermissions', [{
    User: UD1, Company: CO2, BusinessUnit: BU_X, LevelB2: 'Update', LevelSub1: 'Read', LevelSub2: false, LevelSub3: false,
    LevelSub4: 3, LevelSub5: false, LevelSub6: 'Alerts Only',
  }]);
  const [PC1] = await make('PushClients', [{
    Provider: 'OneSignal', DeviceId: 'seed-device', PushToken: 'seed-token', UserId: UD1.id, UserDetails: UD1,
    BaseClientCompany: CO1, LastSeenDate: at(-1, 7, 45),
  }]);
  await make('UserLoginHistory', [-2, -1].map(day => ({
    BaseClientCompany: CO1, LoginUser: U2, UserId: U2.id, LoginUserDetails: UD2, LoginDateTime: at(day, 7, 45),
    DeviceName: 'Seed phone', DeviceType: 'Android (11)', AppVersion: '1.0 (1)',
  })));
  UD1.set({ CompanyPermissions: [UCP1], BusinessUnitPermissions: [UBP_N, UBP_S, UBP_X], PushClients: [PC1] });
  UD2.set({ CompanyPermissions: [UCP2] });
  await saveAll([UD1, UD2]);
  // viewer/viewer123: a user of Legacy Orchards who may only view attendance there, so the other data views are
  // disabled tiles (J02); the app shows no biometrics, which the viewer may read (L2). Not in Demo Farms, so the user
  // lists of Demo Farms stay as they are.
  const U4 = await user('viewer', 'viewer123');
  const [UD4] = await make('UserDetails', [ud(U4, 'Vera Viewer', {
    BaseClientCompany: CO2, ImpersonatedCompany: CO2, AllowedClientCompanies: [CO2], LinkedEmployee: E9,
    AllowedBusinessUnits: [BU_X], AlertsBusinessUnits: [], EscalationsBusinessUnits: [], MobileNumber: '+27000000004', Level1Access: 0,
  })]);
  const [UCP4] = await make('UserDetailsCompanyPermissions', [{ User: UD4, Company: CO2, RoleLevel: 1, Level11: false }]);
  const [UBP4] = await make('UserDetailsBusinessUnitPermissions', [{
    User: UD4, Company: CO2, BusinessUnit: BU_X, LevelA1: 'Read', LevelB2: 'Read', LevelSub2: false, LevelSub3: false, LevelSub4: 3,
    LevelSub5: false, LevelSub6: 'Alerts Only',
  }]);
  UD4.set({ CompanyPermissions: [UCP4], BusinessUnitPermissions: [UBP4] });
  await UD4.save(null, MK);

  // ---- 5.4 job masters (activities are referenced by devices) ----
  const [JTYPE1] = await make('JobMastersTypes', [{ ...C, Name: 'Maintenance' }]);
  const [JCAT1] = await make('JobMastersCategories', [{ ...C, Name: 'Vineyard' }]);
  const [LOC1] = await make('Locations', [{
    ...C, Name: 'Block 7', Type: 'BLOCK', Description: 'Vineyard block 7', OrgCode: 'B7', ParentObjectId: '',
    Area: 2.5, AreaMeasurement: 'HA', PlantedPerHa: 3000, Age: 12,
  }]);
  const J = { JobType: JTYPE1, JobCategory: JCAT1, Difficulty: 'MEDIUM', Measurement: 'VINES', MeasurementCategory: 'COUNT', MeasurementDescription: 'Vines pruned' };
  const [ACT1] = await make('JobActivities', [{
    ...C, ...J, Name: 'Pruning', Description: 'Prune vines', Quantity: 100, QuantityMeasurement: 'EMPLOYEE',
    UseQtyManday: true, RateProRata: false, RateIgnore: false, RatesCode: RC_PIECE,
  }]);

  // ---- 5.3 devices, check-ins ----
  const dev = (assetName, BusinessUnit, assetStatus, LastSeenDateTime) => ({
    ...C, assetName, BusinessUnit, assetStatus, LastSeenDateTime, HideInDashboard: false, lastUser: U1,
    lastEmployee: E1, AssignedEmployee: E1, Manager: EM0, EnableAutoEnrollment: true, AutoEnrollBusinessUnits: [BU_N],
    AllowedCompanies: [CO1], AllowedActivities: [ACT1],
  });
  const [DEV1, DEV2] = await make('DeviceDetails', [
    dev('North Gate Scanner', BU_N, 'ACTIVE', now),
    dev('South Gate Scanner', BU_S, 'ACTIVE', at(-5, 12)),
    dev('Old Scanner', BU_S, 'RETIRED', at(-60, 12)),
  ]);
  // Legacy Orchards' scanner: the manager has no device rights on that unit, so no device list shows it
  await make('DeviceDetails', [{ ...dev('Legacy Scanner', BU_X, 'ACTIVE', now), BaseClientCompany: CO2, AutoEnrollBusinessUnits: [] }]);
  const geo = new Parse.GeoPoint(-33.93, 18.86);
  await make('DeviceCheckIns', [now, new Date(now - 3600e3), at(-1, 12)].map(t => ({
    Device: DEV1, CheckInTimeStamp: t, PowerStatus: 'AC', deviceTemp: '35', CheckInMode: 'HEARTBEAT',
    BatteryLevel: 90, LastKnownLocationTimeStamp: t, LastKnownLocation: geo,
  })));

  // ---- clockings ----
  const clk = (e, ScannedMode, ScannedDateTime, DeviceUsed) => ({
    ...C, BusinessUnit: e.get('BusinessUnit'), Employee: e, ScannedId: e.get('EmployeeNumber'), ScannedMode,
    ScannedDateTime, DeviceUsed, deviceObjIdRef: DeviceUsed.id, RatesCode: e.get('RatesCode'),
    WorkSchedule: e.get('WorkSchedule'), Manager: EM0, Processed: true, ProcessedAttendance: true, ProcessedMode: true,
    ManualOverride: false, sourceOfScan: 'DEVICE', appVersion: '1.0', scannedByUserId: U1.id, ScannedByUser: U1,
    ScannedLocation: geo, ClockedInBusinessUnit: e.get('BusinessUnit'), Notes: '', AttendanceRule: '',
  });
  const [C1, C2, C3, C4, C5, C6, C7] = await make('ClockingRecords', [
    clk(E1, 'CLOCK-ON', at(0, 7, 58), DEV1),
    clk(E1, 'CLOCK-OFF', at(0, 16, 31), DEV2),
    clk(E5, 'CLOCK-ON', at(0, 8, 5), DEV1),
    clk(E4, 'CLOCK-TAG', at(0, 12), DEV2),
    clk(E1, 'CLOCK-ON', at(-1, 8), DEV1),
    clk(E4, 'CLOCK-ON', at(-2, 8), DEV2),
    clk(E4, 'CLOCK-OFF', at(-2, 17), DEV2),
  ]);
  // E004 ten days ago: outside the 7 days that the clocking history (J07) shows; six days ago at the first second: inside
  await make('ClockingRecords', [clk(E4, 'CLOCK-ON', at(-10, 8), DEV2), clk(E4, 'CLOCK-OFF', at(-6, 0, 0, 1), DEV2)]);

  // ---- attendance ----
  const att = (e, day, AttendanceType, LeaveType, start, end, ClockingRecords = []) => {
    const clocked = end ? (end - start) / 1000 : 0;
    const r = {
      ...C, BusinessUnit: e.get('BusinessUnit'), Employee: e, RatesCode: e.get('RatesCode'),
      WorkSchedule: e.get('WorkSchedule'), WorkDate: ymd(at(day)), StartDateTime: start,
      SecondsClocked: AttendanceType === 'LEAVE' ? 0 : clocked,
      SecondsWorked: AttendanceType === 'LEAVE' ? 0 : Math.max(clocked - 1800, 0),
      SecondsBreak: 1800, FlaggedPublicHoliday: 0, AttendanceType, LeaveType, ClockingRecords,
      EmployeeActivities: [], ClockedInBusinessUnits: ClockingRecords.length ? [e.get('BusinessUnit')] : [],
      WorkedTimeFlag: '', FlagOverrideWorkedTime: false, FlagIgnoreModeIssues: false, FlagIgnoreDataValidation: false,
    };
    if (end) r.EndDateTime = end;
    return r;
  };
  const [A1, A2, A3, A4, A5, A6] = await make('AttendanceRecords', [
    att(E1, 0, 'CLOCKING', '', at(0, 7, 58), at(0, 16, 31), [C1, C2]),
    att(E3, 0, 'LEAVE', 'SICK', at(0, 0, 0, 1), at(0, 23, 59, 59)),
    att(E4, 0, 'MANUAL', '', at(0, 8), at(0, 17)),
    att(E7, 0, 'LEAVE', 'ANNUAL', at(0, 0, 0, 1), at(0, 23, 59, 59)),
    att(E1, -1, 'CLOCKING', '', at(-1, 8), null, [C5]),
    att(E4, -2, 'CLOCKING', '', at(-2, 8), at(-2, 17), [C6, C7]),
  ]);
  // An attendance row whose start was never captured (GetAttendanceRecordsWithNoStartTime); no date filter finds it.
  const A7 = att(E2, -3, 'MANUAL', '', null, null);
  delete A7.StartDateTime;
  await make('AttendanceRecords', [A7]);
  // A short day of E002 that only alert 1013 links to (the alerts tests convert it to leave, J16).
  const [A8] = await make('AttendanceRecords', [att(E2, -4, 'MANUAL', '', at(-4, 8), at(-4, 9))]);
  await make('ClockingRecordsHistory', [{
    ...C, ClockingRecord: C1, Employee: E1, BusinessUnit: BU_N, RatesCode: RC_H, WorkSchedule: WS_STD,
    ScannedMode: 'CLOCK-ON', ScannedDateTime: at(0, 8), ModifiedByUser: U1, ModifiedByUserDetails: UD1,
    Notes: 'Clock-on corrected from 08:00',
  }]);
  C1.set('LinkedAttendance', A1); C2.set('LinkedAttendance', A1);
  C5.set('LinkedAttendance', A5); C6.set('LinkedAttendance', A6); C7.set('LinkedAttendance', A6);
  await saveAll([C1, C2, C5, C6, C7]);

  // ---- periods, monthly attendance, holiday, leave ----
  const [P1] = await make('FinancePeriods', [{
    ...C, PeriodName: 'Demo Period', StartDate: at(-20), EndDate: at(10, 23, 59, 59),
    PhysicalYear: now.getFullYear(), FinancialYear: now.getFullYear(), CountEmployeeMonthlyRecords: 4,
  }]);
  await make('EmployeeMonthlyAttendance', [[E1, [A1, A5]], [E3, [A2]], [E4, [A3, A6]], [E7, [A4]]].map(([e, recs]) => ({
    ...C, BusinessUnit: e.get('BusinessUnit'), Employee: e, RatesCode: e.get('RatesCode'), FinancePeriod: P1,
    EmployeeAttendanceRecords: recs,
  })));
  await make('PublicHolidays', [{ Country: 'ZA', HolidayName: 'Demo Day', HolidayDate: at(-10) }]);
  await make('EmployeeLeaveRecords', [{
    ...C, BusinessUnit: BU_S, Employee: E7, RatesCode: RC_H, LeaveCategory: 'ANNUAL', StartDate: at(0),
    EndDate: at(0, 23, 59, 59), LeaveDays: 1, LeaveAvailableBefore: 16, LeaveBalance: 15, Status: 'PROCESSED',
    LeaveDates: [at(0)], AttendanceRecords: [A4], FlaggedIod: false, Notes: '',
  }, {
    ...C, BusinessUnit: BU_N, Employee: E2, RatesCode: RC_H, LeaveCategory: 'FAMILY', StartDate: at(7),
    EndDate: at(7, 23, 59, 59), LeaveDays: 1, LeaveAvailableBefore: 3, LeaveBalance: 2, Status: 'PENDING',
    LeaveDates: [at(7)], AttendanceRecords: [], FlaggedIod: false, Notes: 'Requested',
  }]);

  // ---- 5.4 job cards ----
  const [TPL1] = await make('JobTemplates', [{
    ...C, Name: 'Pruning template', JobType: JTYPE1, JobCategory: JCAT1, JobDifficulty: 'MEDIUM', Description: 'Prune a block',
  }]);
  const [JTA1] = await make('JobTemplatesActivities', [{ ...C, JobTemplate: TPL1, Activity: ACT1 }]);
  TPL1.set('Activities', [JTA1]);
  await TPL1.save(null, MK);

  const [JCARD1] = await make('JobCards', [{
    ...C, JobCardNumber: 1, JobName: 'Prune Block 7', StartDate: at(-5), ExpectedEndDate: at(5, 23, 59, 59),
    StatusValue: '', BusinessUnit: BU_N, Location: LOC1, JobType: JTYPE1, JobCategory: JCAT1, Difficulty: 'MEDIUM',
    Template: TPL1, DeletedRecord: false, ModifiedByUserDetails: UD1, Notes: '',
  }]);
  const JC = { ...C, JobCard: JCARD1 };
  const [JCE1, JCE2] = await make('JobCardsEmployees', [E1, E2].map(Employee => ({
    ...JC, Employee, StartDate: at(-5), EndDate: at(5, 23, 59, 59),
  })));
  const [JCA1] = await make('JobCardsActivities', [{
    ...JC, ...J, Activity: ACT1, RatesCode: RC_PIECE, EmployeesQty: 2, DaysQty: 10, Quantity: 100, QuantityMeasurement: 'EMPLOYEE',
  }]);
  const ea = (Employee, day, ActualQuantity, CaptureMethod, extra) => ({
    ...JC, ...J, BusinessUnit: BU_N, Employee, Activity: ACT1, RatesCode: RC_PIECE, ExpectedQuantity: 100,
    ActualQuantity, QuantityMeasurement: 'EMPLOYEE', WorkDate: ymd(at(day)), StartDateTime: at(day, 9),
    Location: LOC1, DeletedRecord: false, DeleteNote: '', CaptureMethod, CapturedByUserDetails: UD1,
    WorkedInBusinessUnit: BU_N, DeviceUsed: DEV1, deviceObjIdRef: DEV1.id, ...extra,
  });
  const [EA1, EA2] = await make('EmployeeActivities', [
    ea(E1, 0, 80, 'SCANNED', { AttendanceRecord: A1, ScannedByEmployee: EM0 }),
    ea(E2, -1, 60, 'MANUAL', { ModifiedByUser: U1, ModifiedByUserDetails: UD1 }),
  ]);
  JCARD1.set({ Employees: [JCE1, JCE2], Activities: [JCA1], EmployeeActivities: [EA1, EA2] });
  await JCARD1.save(null, MK);
  // E008 of the Packhouse worked in North Farm yesterday, on no job card: an external clock-in for the manager
  const ea3 = ea(E8, -1, 50, 'SCANNED', { BusinessUnit: BU_P });
  delete ea3.JobCard;
  await make('EmployeeActivities', [ea3]);

  // ---- 5.5 tickets ----
  const tk = (TicketNumber, TicketStatus, day, BusinessUnit, Employee, IssueName, IssueSeverity, linked, extra = {}) => ({
    ...C, TicketType: 'DATA-ALERT', TicketStatus, TicketNumber, TicketDate: at(day, 9), CreatedByUserDetails: UD1,
    IssueCategory: 'ATTENDANCE', IssueName, IssueDescription: IssueName.toLowerCase(), IssueSeverity,
    LinkedRecordType: 'ATTENDANCE', LinkedRecordId: linked ? linked.id : '',
    LinkedRecordDate: linked ? linked.get('StartDateTime') : at(day, 8), BusinessUnit, Employee,
    TicketNotes: [], TicketUpdates: [], ResolutionCode: 0, ResolutionDescription: '', SolutionNote: '',
    SolutionLeaveType: '', SolutionLeaveIod: false, SolutionManualClocking: new Date(Date.UTC(1900, 0, 1)), ...extra,
  });
  const [T1, T2, T3, T4, T5] = await make('Tickets', [
    tk(1001, 'OPEN', -5, BU_N, E1, 'INCOMPLETE SHIFT', 'HIGH', A5, { IssueDescription: 'No clock-off recorded' }),
    tk(1002, 'ACTION REQUIRED', -1, BU_S, E4, 'LATE ARRIVAL', 'MEDIUM', A6, { IssueDescription: 'Arrived after start time' }),
    tk(1003, 'DATA ADMIN TO ACTION', 0, BU_N, E1, 'LONG SHIFT', 'LOW', A1, { IssueDescription: 'Shift longer than expected' }),
    tk(1004, 'RESOLVED', -3, BU_N, E1, 'INCOMPLETE SHIFT', 'HIGH', A5, { ResolutionCode: 1, ResolutionDescription: 'Resolved', SolutionNote: 'Fixed' }),
    tk(1005, 'OPEN', -1, BU_P, E8, 'INCOMPLETE SHIFT', 'HIGH', null),
  ]);
  await make('Tickets', [tk(1006, 'SUPPORT TO ACTION', -2, BU_X, E9, 'NO BIOMETRICS', 'LOW', null, { BaseClientCompany: CO2 })]);
  const [N1, N2] = await make('TicketsNotes', [
    { Ticket: T1, Note: 'Employee did not clock off', CreatedByUserDetails: UD1 },
    { Ticket: T2, Note: 'Employee arrived late', CreatedByUserDetails: UD1 },
  ]);
  const [TU1] = await make('TicketsUpdates', [{ Ticket: T1, OldTicketStatus: '', NewTicketStatus: 'OPEN', ModifiedByUserDetails: UD1 }]);
  T1.set({ TicketNotes: [N1], TicketUpdates: [TU1] });
  T2.set({ TicketNotes: [N2] });
  await saveAll([T1, T2]);
  // One alert for each write job of the alerts tests, read by no other test: 1011 gets a solution (J14, stays listed
  // as DATA ADMIN TO ACTION), 1012 a new status (J15), 1013 is converted to leave (J16). Young: none escalates.
  const [T11, T12, T13] = await make('Tickets', [
    tk(1011, 'OPEN', -1, BU_S, E4, 'MISSED LUNCH CLOCKING', 'LOW', A6, { IssueDescription: 'No clock-in after lunch' }),
    tk(1012, 'ACTION REQUIRED', -1, BU_N, E3, 'SICK NOTE MISSING', 'MEDIUM', A2, { IssueDescription: 'No sick note for the day' }),
    tk(1013, 'OPEN', -2, BU_N, E2, 'SHORT SHIFT', 'MEDIUM', A8, { IssueDescription: 'Only one hour worked' }),
  ]);
  const alertNotes = await make('TicketsNotes', [
    { Ticket: T11, Note: 'Please add the missing clocking', CreatedByUserDetails: UD1 },
    { Ticket: T12, Note: 'Ask for the sick note', CreatedByUserDetails: UD1 },
    { Ticket: T13, Note: 'Employee went home ill', CreatedByUserDetails: UD1 },
  ]);
  [T11, T12, T13].forEach((t, i) => t.set('TicketNotes', [alertNotes[i]]));
  await saveAll([T11, T12, T13]);

  // ---- 5.6 library-only classes ----
  const file = async (name, text) => { const f = new Parse.File(name, { base64: Buffer.from(text).toString('base64') }, 'application/octet-stream'); await f.save(MK); return f; };
  const [S1, S2] = await make('Students', [['S001', 'Lindiwe', true], ['S002', 'Kobus', false]].map(([no, FirstName, BiometricData]) => ({
    ...C, ActiveStudent: true, StudentNumber: no, StudentRef: no, FirstName, MiddleNames: '', LastName: 'Learner',
    StudentGrade: '7', StudentClass: '7A', StudentClassTeacher: 'Mr Teacher', Gender: 'F', BiometricData, BiometricRecords: [],
  })));
  const [SB1] = await make('StudentsBiometrics', [{
    ...C, StudentRef: 'S001', Student: S1, HasLeftEye: true, HasRightEye: true, LeftEyeScore: 90, RightEyeScore: 88,
    LeftEyeTemplate: await file('s001_left.tpl', 'S001-LEFT'), RightEyeTemplate: await file('s001_right.tpl', 'S001-RIGHT'),
    BiometricRef: 'S001',
  }]);
  S1.set('BiometricRecords', [SB1]);
  await S1.save(null, MK);
  await make('StudentsClockingRecords', [{
    ...C, Student: S1, ScannedId: 'S001', ScannedMode: 'CLOCK-ON', ScannedDateTime: at(0, 0, 0, 1), DeviceUsed: DEV1,
    DeviceObjIdRef: DEV1.id, Processed: false, ManualOverride: false, SourceOfScan: 'DEVICE', AppVersion: '1.0',
  }]);
  const [BIO1] = await make('Biometrics', [{
    ...C, EmployeeRef: 'E001', Employee: E1, HasLeftEye: true, HasRightEye: false, LeftEyeScore: 92,
    LeftEyeTemplate: await file('e001_left.tpl', 'E001-LEFT'), BiometricRef: 'E001', Notes: '',
  }]);
  E1.set('BiometricRecords', [BIO1]);
  await E1.save(null, MK);
  // Legacy Orchards' one enrolled employee: what its viewer, as an override user, reads of biometrics (L2).
  const [E10] = await make('Employee', [emp('E010', 'Karin', 'Olivier', BU_X, RC_H, WS_STD, { BaseClientCompany: CO2, Groups: [] })]);
  await make('Biometrics', [{
    BaseClientCompany: CO2, EmployeeRef: 'E010', Employee: E10, HasLeftEye: true, HasRightEye: false, LeftEyeScore: 90,
    BiometricRef: 'E010', Notes: '',
  }]);
  await make('DeviceBioUpdates', [{
    ...C, BusinessUnit: BU_N, UpdateTargetType: 'DEVICE', UpdateType: 'ADD', UpdateObjectId: BIO1.id,
    UpdateTargetDevice: DEV1, Employee: E1,
  }]);
  await make('zEventLogs', [{
    Level: 'INFO', Code: 1, Data: '', Source: 'seed', Description: 'Device started', DeviceType: 'SCANNER',
    DeviceInstallationId: 'dev1', originatingUserId: U1.id, OriginatingUser: U1, deviceObjIdRef: DEV1.id,
    OriginatingDevice: DEV1, LogTimeStamp: now,
  }]);
  const [SJ1] = await make('ServerJobsScheduled', [{
    JobToExecute: 'AlertsJob', Name: 'Daily alerts', JobGroup: 'ALERTS', CronSchedule: '0 6 * * *', JobEnabled: true,
    ActionOnCompany: CO1, ActionOnUser: UD1, ActionOnBusinessUnits: [BU_N], SendToUsers: [UD1], SendMethod: 'PUSH',
    SendPush: true, SendEmail: false, SendTelegram: false, JobTimeOut: 600, LastRunStatus: '', LastRunMessage: '',
  }, {
    JobToExecute: 'ReportsJob', Name: 'Weekly summary', JobGroup: 'REPORTS', CronSchedule: '0 7 * * 1', JobEnabled: false,
    ActionOnCompany: CO1, ActionOnUser: UD1, ActionOnBusinessUnits: [BU_N, BU_S], SendToUsers: [UD1], SendMethod: 'EMAIL',
    SendPush: false, SendEmail: true, SendTelegram: false, JobTimeOut: 600, LastRunStatus: '', LastRunMessage: '',
  }]);
  await make('ServerJobsProcessing', [{
    JobIdExecuting: 'job-1', JobClass: 'AlertsJob', JobGroup: 'ALERTS', JobNode: 'node-1', JobTimeStart: now,
    JobTimeOut: 600, RunStatus: 'RUNNING',
  }]);
  await make('ServerJobsHistory', [{
    JobIdExecuting: 'job-0', JobScheduled: SJ1, JobClass: 'AlertsJob', JobNode: 'node-1', Message: 'OK', RunType: 'SCHEDULED', BotId: '',
  }]);
  await make('TelegramRequestQueue', [{ Request: 'LOGIN', Code: 123456789 }]);
  await make('EmployeeContracts', [{
    ...C, Employee: E1, StartDate: at(-400), TerminationReason: '', TerminationCode: '', Comments: '', ReEmployable: true,
  }]);
  await make('PushHistory', [{
    Provider: 'OneSignal', NotificationId: 'n-1', Recipients: '1', Title: 'Alert', Message: 'Incomplete shift',
    Status: 'SENT', ErrorDetails: '', UserList: [UD1],
  }]);
  await make('SystemReports', [{
    ReportModule: 'ATTENDANCE', ReportName: 'DailyAttendance', ReportTitle: 'Daily attendance', ReportStatus: 'ACTIVE', XmlData: '',
  }]);

  console.log(`seed: ${count} objects for D0=${ymd(now)} (company ${CO1.id}); users manager/manager123, disabled/disabled123, admin/admin123, viewer/viewer123`);
}

main().catch(e => { console.error('seed failed:', e.message || e); process.exit(1); });
