/*
 * Builds and runs Parse queries for tickets of type DATA-ALERT. InitQueryForSelection turns a
 * ViewQuerySelectionObject into a base query: related-object includes, company scope, employee,
 * sort, limit and date filters. The three list methods add status filters and a business-unit
 * restriction drawn from the current user's permissions, then call FindAsync. A null result from
 * them means no user could be resolved, no company scope exists, or the user may see no business
 * units; it is distinct from an empty result. FilteredRecordsForPermissions filters fetched
 * tickets again per business-unit permission and sets flags on them, and the two ...ForPermissions
 * methods chain a fetch with that filter.
 */
#region using System

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#endregion

#region using 3rd Party

using Parse;

#endregion

#region using Project

using welleDex.Shared.Common;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using System.Threading.Tasks;

#endregion

namespace welleDex.Shared.DataService
{
	public class AlertsDataService : IAlertsDataService
	{
		#region Public Methods
		/// <summary>
		/// Every Where call narrows the same query, so all constraints apply together. Returns null
		/// instead of a query when the user can't be resolved or no company can be chosen, and
		/// every caller passes that null on.
		/// </summary>
		private ParseQuery<TicketObject> InitQueryForSelection(ViewQuerySelectionObject config) 
		{
			UserDetailsObject currentUser;
			try
			{
				// OverrideWithUser lets a caller query as another user; otherwise the shared
				// UserAccess details are used, and any exception while reading them yields null.
				currentUser = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
			}
			catch (System.Exception) {
				return null;
			}

			// The includes make the server return the pointed-to objects inside each ticket, so
			// employee, company, notes and their authors arrive without further requests; dotted
			// paths reach pointers nested one level down.
			ParseQuery<TicketObject> query = new ParseQuery<TicketObject>();
			query = query.Include ("BaseClientCompany");
			query = query.Include ("Employee");
			query = query.Include ("Employee.BaseClientCompany");
			query = query.Include ("Employee.BusinessUnit");
			query = query.Include ("Employee.RatesCode");
			query = query.Include ("Employee.Groups");
			query = query.Include ("BusinessUnit");
			query = query.Include ("CreatedByUserDetails");
			query = query.Include ("TicketUpdates");
			query = query.Include ("TicketUpdates.ModifiedByUserDetails");
			query = query.Include ("TicketNotes");
			query = query.Include ("TicketNotes.CreatedByUserDetails");
			query = query.WhereEqualTo ("TicketType", "DATA-ALERT");

			// An explicit CompanyToFilterWith wins; otherwise an impersonated company comes before
			// the user's own. With neither, no query is built, so tickets are never fetched
			// without a company constraint.
			if (config.CompanyToFilterWith == null) 
			{
				if (currentUser.ImpersonatedCompany != null) {
					query = query.WhereEqualTo ("BaseClientCompany", currentUser.ImpersonatedCompany);
				}
				else if (currentUser.BaseClientCompany != null) {
					query = query.WhereEqualTo ("BaseClientCompany", currentUser.BaseClientCompany);
				}
				else
					return null;
			}
			else 
			{
				query = query.WhereEqualTo ("BaseClientCompany", config.CompanyToFilterWith);
			}

			if (!string.IsNullOrEmpty (config.FilterEmployeeId)) {
				// The Employee pointer is built from the id alone, without fetching the employee.
				query = query.WhereEqualTo ("Employee", ParseObject.CreateWithoutData("Employee", config.FilterEmployeeId));
			}

			if (config.FilterByEmployees != null) {
				List<string> objectIdsList = config.FilterByEmployees.Select (item => item.ObjectId).ToList ();
				query = query.WhereContainedIn ("Employee", objectIdsList);
			}

			if (config.SortField != "") {
				if (config.SortDescending)
					query = query.OrderByDescending (config.SortField);
				else
					query = query.OrderBy (config.SortField);
			}

			// A FetchLimit of zero or less falls back to 10000.
			query = query.Limit ((config.FetchLimit > 0) ? config.FetchLimit : 10000);			

			// Each filter adds one equality constraint on its field name.
			if (config.Filters != null) {
				foreach (var item in config.Filters) {
					query = query.WhereEqualTo (item.FieldName, item.FieldValue);
				}
			}

			// Uses local time; for example, on 17 March this keeps tickets dated from 1 March
			// 00:00.
			if (config.FilterCurrentMonth) {
				var now = DateTime.Now;
				var startOfMonth = new DateTime (now.Year, now.Month, 1, 0, 0, 0);
				query = query.WhereGreaterThanOrEqualTo ("TicketDate", startOfMonth);
			}

			if (config.FilterToday) {
				var now = DateTime.Now;
				var startOfDay = new DateTime (now.Year, now.Month, now.Day, 0, 0, 0);
				query = query.WhereGreaterThanOrEqualTo ("TicketDate", startOfDay);
			}

			// Counts back from today's midnight, so FilterDays = 7 on 10 June at 15:00 gives a
			// lower bound of 3 June 00:00, which includes all of 3 June.
			if (config.FilterDays > 0) {
				var now = DateTime.Now;
				var startOfDay = new DateTime (now.Year, now.Month, now.Day, 0, 0, 0);
				var fromDate = startOfDay.AddDays (-config.FilterDays);
				query = query.WhereGreaterThanOrEqualTo ("TicketDate", fromDate);
			}

			if (config.FilterStartDate != null) {
				var fromDate = ((DateTime)config.FilterStartDate).Date;
				var startOfDay = new DateTime (fromDate.Year, fromDate.Month, fromDate.Day, 0, 0, 0);				
				query = query.WhereGreaterThanOrEqualTo ("TicketDate", startOfDay);
			}

			// The end bound is 23:59:59 on the end date, so tickets on that day up to its last
			// whole second are included.
			if (config.FilterEndDate != null) {
				var toDate = ((DateTime)config.FilterEndDate).Date;
				var endOfDay = new DateTime (toDate.Year, toDate.Month, toDate.Day, 23, 59 , 59);				
				query = query.WhereLessThanOrEqualTo ("TicketDate", endOfDay);
			}

			return query;
		}

		public async Task<IEnumerable<TicketObject>> GetAllActiveAlerts(ViewQuerySelectionObject config, bool includeSupport = false)
		{
			UserDetailsObject currentUser;
			try
			{
				currentUser = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
			}
			catch (System.Exception) {
				return null;
			}

			var query = InitQueryForSelection (config);
			if (query == null)
				return null;

			// Statuses that count as active; includeSupport adds the two support states.
			List<string> statusList = new List<string> () { "OPEN", "PENDING", "RE-OPENED", "ACTION REQUIRED", "DATA ADMIN TO ACTION" };

			if (includeSupport) 
			{				
				statusList.Add ("SUPPORT TO ACTION");
				statusList.Add ("TECHNICAL SUPPORT");
			}

			query = query.WhereContainedIn ("TicketStatus", statusList);

			// For ordinary users, permitted units are those whose AlertsAccess is Read, Update or
			// Delete. Requested units are matched against them by ObjectId: requested {A,B} with
			// permitted {B,C} restricts the query to B. An empty match, or a user with no
			// permitted units, returns null instead of querying.
			if (!currentUser.IsSpecialUser)
			{
				string[] needed = new[] {"Read", "Update", "Delete"};
				var allowedBuList = currentUser.BusinessUnitPermissionsList
					.Where(r => needed.Contains(r.AlertsAccess))
					.Select(bu => bu.BusinessUnit).ToList();

				// check if user is asking for just a set that user has permissions for
				if (config.FilterByBusinessUnits != null) {
					ObservableCollection<BusinessUnitObject> temp = new ObservableCollection<BusinessUnitObject>(
						config.FilterByBusinessUnits.Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId))
					);
					if (temp.Count > 0) {
						List<string> objectIdsBuList = temp.Select (item => item.ObjectId).ToList ();
						query = query.WhereContainedIn ("BusinessUnit", objectIdsBuList);
					}
					else
						return null;
				}
				// else just give back all records that user can read
				else if (allowedBuList.Count > 0) {
					List<string> objectIdsBuList = allowedBuList.Select (item => item.ObjectId).ToList ();
					query = query.WhereContainedIn ("BusinessUnit", objectIdsBuList);
				}
				else
					return null;				
			}
			else
			{
				// check for just a specific buToFilterWith
				if (config.FilterByBusinessUnits != null) {
					// Special users are limited only to the units they ask for; with no request
					// they see every unit within the company scope.
					List<string> objectIdsBuList = config.FilterByBusinessUnits.Select (item => item.ObjectId).ToList ();
					query = query.WhereContainedIn ("BusinessUnit", objectIdsBuList);
				}
			}

			return await query.FindAsync ();
		}

		/// <summary>
		/// Works like GetAllActiveAlerts but takes statuses and issue names from the caller. A null
		/// or empty list adds no constraint on that field, so both empty gives tickets of every
		/// status.
		/// </summary>
		public async Task<IEnumerable<TicketObject>> GetAlertsForSelection(ViewQuerySelectionObject config, List<string> statusList, List<string> issueList)
		{
			UserDetailsObject currentUser;
			try
			{
				currentUser = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
			}
			catch (System.Exception) {
				return null;
			}

			var query = InitQueryForSelection (config);
			if (query == null)
				return null;

			if (statusList != null && statusList.Count > 0) {				
				query = query.WhereContainedIn ("TicketStatus", statusList);
			}

			if (issueList != null && issueList.Count > 0) {				
				query = query.WhereContainedIn ("IssueName", issueList);
			}
						
			if (!currentUser.IsSpecialUser)
			{
				string[] needed = new[] {"Read", "Update", "Delete"};
				var allowedBuList = currentUser.BusinessUnitPermissionsList
					.Where(r => needed.Contains(r.AlertsAccess))
					.Select(bu => bu.BusinessUnit).ToList();

				// check if user is asking for just a set that user has permissions for
				if (config.FilterByBusinessUnits != null) {
					ObservableCollection<BusinessUnitObject> temp = new ObservableCollection<BusinessUnitObject>(
						config.FilterByBusinessUnits.Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId))
					);
					if (temp.Count > 0) {
						List<string> objectIdsBuList = temp.Select (item => item.ObjectId).ToList ();
						query = query.WhereContainedIn ("BusinessUnit", objectIdsBuList);
					}
					else
						return null;
				}
				// else just give back all records that user can read
				else if (allowedBuList.Count > 0) {
					List<string> objectIdsBuList = allowedBuList.Select (item => item.ObjectId).ToList ();
					query = query.WhereContainedIn ("BusinessUnit", objectIdsBuList);
				}
				else
					return null;				
			}
			else
			{
				// check for just a specific buToFilterWith
				if (config.FilterByBusinessUnits != null) {
					List<string> objectIdsBuList = config.FilterByBusinessUnits.Select (item => item.ObjectId).ToList ();
					query = query.WhereContainedIn ("BusinessUnit", objectIdsBuList);
				}
			}

			return await query.FindAsync ();
		}

		/// <summary>
		/// Active statuses as in GetAllActiveAlerts, but the data-admin state is optional here.
		/// </summary>
		public async Task<IEnumerable<TicketObject>> GetAllActiveEscalations(ViewQuerySelectionObject config, int age, bool includeDataAdmin = false, bool includeSupport = false)
		{
			UserDetailsObject currentUser;
			try
			{
				currentUser = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
			}
			catch (System.Exception) {
				return null;
			}

			var query = InitQueryForSelection (config);
			if (query == null)
				return null;

			List<string> statusList = new List<string> () { "OPEN", "PENDING", "RE-OPENED", "ACTION REQUIRED" };

			if (includeDataAdmin) 
				statusList.Add ("DATA ADMIN TO ACTION");

			if (includeSupport) {				
				statusList.Add ("SUPPORT TO ACTION");
				statusList.Add ("TECHNICAL SUPPORT");
			}

			query = query.WhereContainedIn ("TicketStatus", statusList);

			// Keeps older tickets: age 3 on 10 June keeps those dated at or before 7 June 00:00.
			if (age > 0) {
				var now = DateTime.Now;
				var startOfDay = new DateTime (now.Year, now.Month, now.Day, 0, 0, 0);
				var fromDate = startOfDay.AddDays (-age);
				query = query.WhereLessThanOrEqualTo ("TicketDate", fromDate);
			}

			// Requested units are checked against AllowedBusinessUnits. With no request, the
			// user's EscalationsBusinessUnits is used, and when that is null, null is returned.
			if (!currentUser.IsSpecialUser)
			{				
				// check if user is asking for just a set that user has permissions for
				if (config.FilterByBusinessUnits != null) {
					ObservableCollection<BusinessUnitObject> temp = new ObservableCollection<BusinessUnitObject>(
						config.FilterByBusinessUnits.Where(t2 => currentUser.AllowedBusinessUnits.Any(t1 => t2.ObjectId == t1.ObjectId))
					);
					if (temp.Count > 0) {
						List<string> objectIdsBuList = temp.Select (item => item.ObjectId).ToList ();
						query = query.WhereContainedIn ("BusinessUnit", objectIdsBuList);
					}
					else						
						return null;
				}
				// else just give back all records that user can read
				else if (currentUser.EscalationsBusinessUnits != null) {
					List<string> objectIdsBuList = currentUser.EscalationsBusinessUnits.Select (item => item.ObjectId).ToList ();
					query = query.WhereContainedIn ("BusinessUnit", objectIdsBuList);
				}
				else
					return null;				
			}
			else
			{
				// check for just a specific buToFilterWith
				if (config.FilterByBusinessUnits != null) {
					List<string> objectIdsBuList = config.FilterByBusinessUnits.Select (item => item.ObjectId).ToList ();
					query = query.WhereContainedIn ("BusinessUnit", objectIdsBuList);
				}
			}

			return await query.FindAsync ();
		}

		/// <summary>
		/// Looks up one alert by category, issue name and linked record, with no company scope. It
		/// returns null when none matches and includes fewer related objects than
		/// InitQueryForSelection, so nested employee fields and update or note authors are not
		/// fetched.
		/// </summary>
		public async Task<TicketObject> FindAlertForRecord(string issueCategory, string issueName, string recordId)
		{
			ParseQuery<TicketObject> query = new ParseQuery<TicketObject>();

			return await query.Include ("BaseClientCompany")
				.Include ("Employee")
				.Include ("BusinessUnit")
				.Include ("CreatedByUserDetails")
				.Include ("TicketUpdates")
				.Include ("TicketNotes")
				.WhereEqualTo ("TicketType", "DATA-ALERT")
				.WhereEqualTo ("IssueCategory", issueCategory)
				.WhereEqualTo ("IssueName", issueName)
				.WhereEqualTo ("LinkedRecordId", recordId)
				.FirstOrDefaultAsync ();
		}

		/// <summary>
		/// Returns every alert linked to the record, of any status and company.
		/// </summary>
		public async Task<IEnumerable<TicketObject>> GetAlertsForRecordId(string recordId)
		{
			ParseQuery<TicketObject> query = new ParseQuery<TicketObject>();

			return await query.Include ("BaseClientCompany")
				.Include ("Employee")
				.Include ("BusinessUnit")
				.Include ("CreatedByUserDetails")
				.Include ("TicketUpdates")
				.Include ("TicketNotes")
				.WhereEqualTo ("TicketType", "DATA-ALERT")				
				.WhereEqualTo ("LinkedRecordId", recordId)
				.FindAsync ();
		}

		/// <summary>
		/// Returns null for a null user and all records for a special user. Otherwise each ticket
		/// needs a permission entry for its business unit in the current company, matched by
		/// ObjectId, or it is dropped. The flags are set on the ticket objects themselves, so the
		/// caller's list sees them too.
		/// </summary>
		public ObservableCollection<TicketObject> FilteredRecordsForPermissions(List<TicketObject> records, UserDetailsObject currentUser)
		{
			if (currentUser == null)
				return null;
			
			if (currentUser.IsSpecialUser) {
				return new ObservableCollection<TicketObject>(records);
			}				
			
			var actualRecords = records.ToList();

			// Loops over a copy so that removing from actualRecords doesn't disturb the
			// enumeration.
			foreach (var record in actualRecords.ToList())
			{					
				UserBusinessUnitPermissionsObject userPermForRecord = currentUser.AllowedBusinessUnitsPermissionsForCurrentCompany.FirstOrDefault(a => a.BusinessUnit.ObjectId == record.BusinessUnit.ObjectId);

				if (userPermForRecord != null)
				{						
					// Tickets waiting on data admin are hidden from users who aren't alerts
					// administrators, whatever their other rights.
					if (!userPermForRecord.AlertsAdministrator && record.TicketStatus == "DATA ADMIN TO ACTION")
					{
						actualRecords.Remove (record);
						continue;
					}
						
					// Resolved and cancelled tickets stay in the list but never get flags.
					if (record.TicketStatus != "RESOLVED" && record.TicketStatus != "CANCELLED")
					{						
						if (userPermForRecord.AlertsReceive)
							record.FlaggedAlertReceive = true;

						if (userPermForRecord.AlertsLevel != "Alerts Only")
						{
							// Strictly greater than: an open age of 5 with a threshold of 5 is not
							// an escalation.
							bool isEscalation = record.TicketAgeForOpen > userPermForRecord.AlertsEscalationsAge;

							// Users at the "Escalations Only" level lose tickets that haven't
							// passed their threshold.
							if (userPermForRecord.AlertsLevel == "Escalations Only" && !isEscalation)
							{
								actualRecords.Remove (record);
								continue;
							}

							if (isEscalation)
							{
								record.FlaggedEscalation = true;
								record.FlaggedEscalationReceive = userPermForRecord.AlertsEscalationsReceive;
							}
						}		
					}							
				}
				else
				{
					actualRecords.Remove (record);
				}				
			}
				
			return new ObservableCollection<TicketObject>(actualRecords);
		}

		public async Task<ObservableCollection<TicketObject>> GetActiveAlertsForPermissions(ViewQuerySelectionObject config, bool includeSupport = false)
		{			
			var activeAlerts = await GetAllActiveAlerts(config, includeSupport);
			if (activeAlerts == null)
				return null;
			List<TicketObject> records = activeAlerts.ToList();

			// Resolved the same way as inside GetAllActiveAlerts, which has already succeeded by
			// this point, so the filter sees the same user the query was built for.
			var currentUser = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
			return FilteredRecordsForPermissions (records, currentUser);
		}

		public async Task<ObservableCollection<TicketObject>> GetAlertsForSelectionForPermissions(ViewQuerySelectionObject config, List<string> statusList, List<string> issueList)
		{
			// A null from the selection means no scope or no permitted units, and is passed on
			// unfiltered.
			var selectedAlerts = await GetAlertsForSelection (config, statusList, issueList);
			if (selectedAlerts == null)
				return null;
			List<TicketObject> records = selectedAlerts.ToList ();

			var currentUser = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
			return FilteredRecordsForPermissions (records, currentUser);
		}
		#endregion		
	}
}
