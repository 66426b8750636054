/*
 * Brings the local repository in line with the server. SyncDatabaseAsync runs the whole sequence:
 * a connectivity check, sending queued email reports through ReportSyncAsync, pushing locally
 * recorded serial code edits, and, on a first sync, downloading every lock page and rebuilding the
 * lock, facility and user tables. Server data is written through UpdateDatabase, which reuses
 * local DbIds for records already stored. The outcome is a SyncResult whose SyncTime stays empty
 * unless the sequence reached its end. Any exception thrown on the way is caught and returned as
 * that empty result, with no message.
 */
namespace Fed.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using _jalmeVio.SQL;
    using Fed.Managers;
    using Fed.Models;
    using Fed.Models.ServerResponses;
    using Fed.Services;

    /// <summary>
    /// Outcome of SyncDatabaseAsync. ErrorMessage is empty unless a request was rejected, and
    /// ErrorCode keeps its default of 0.
    /// </summary>
    public class SyncResult
    {
        public SyncResult(string syncTime, bool assignVacant, string errorMessage = "", int errorCode = 0)
        {
            this.SyncTime = syncTime;
            this.AssignVacant = assignVacant;
            this.ErrorMessage = errorMessage;
            this.ErrorCode = errorCode;
        }

        public string SyncTime { get; set; }
        /// <summary>
        /// Copies CanAssignVacantUnits from the last server response read.
        /// </summary>
        public bool AssignVacant { get; set; }
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
    }

    public static class SyncHelper
    {
        /// <summary>
        /// Page size for the first-sync download. Pushing edits uses 0 instead.
        /// </summary>
        private const int numPerPage = 5000;

        /// <summary>
        /// Pending edits are pushed on every run. firstSync adds a full paged download after that
        /// push. The cancellation source is passed to each request.
        /// </summary>
        public static async Task<SyncResult> SyncDatabaseAsync(string token, bool firstSync = false, CancellationTokenSource cancellationTokenSource = null)
        {
            try
            {
                var serialManager = new SerialManager();
                var syncTime = string.Empty;

                // With no connection nothing is sent, and the empty SyncTime marks the sync as not
                // done.
                if (!await Fed.Helpers.Connectivity.IsInternetAvailable())
                    return new SyncResult(syncTime, false);

                // Queued reports go first. If sending them fails, the sync stops with local data
                // unchanged.
                if (!await ReportSyncAsync(token, cancellationTokenSource))
                    return new SyncResult(syncTime, false);

                // Serial code edits recorded locally and not yet sent. The ?. covers a Find that
                // returns null.
                var list = Repository.Find<SerialCodeDetailsModel>(_ => true)?.ToList();

                // A regular sync with no pending edits has nothing to send and returns early with
                // an empty SyncTime.
                if (list != null && !firstSync && list.Count == 0)
                    return new SyncResult(syncTime, false);

                IRestResult<SyncResponse> response = null;

                if (list != null && list.Count != 0)
                {
                    // Pending edits go out as page 1 with a page size of 0.
                    response = await serialManager.SyncAsync(token, list, 1, 0, cancellationTokenSource);

                    if (response != null)
                    {
                        if (!response.IsSuccess || response.Data == null)
                        {
                            // Status 403 returns the server's message. Any other failure returns
                            // the generic sync failure text.
                            if (response.StatusCode == 403)
                                return new SyncResult(syncTime, false, response.Message);

                            return new SyncResult(syncTime, false, Constants.Messages.syncFailedMessage);
                        }
                    }

                    // Pending edits are removed only after the server accepted them, so a failed
                    // push keeps them for the next attempt.
                    Repository.DeleteAll<SerialCodeDetailsModel>();

                    // On a first sync this response is not stored, because the full download below
                    // rebuilds the tables anyway.
                    if (!firstSync)
                        UpdateDatabase(response.Data);
                }

                if (firstSync)
                {
                    // Start of the full download: page 1, with up to 5000 locks per page.
                    response = await serialManager.SyncAsync(token, null, 1, numPerPage, cancellationTokenSource);

                    if (!response.IsSuccess)
                    {
                        return new SyncResult(syncTime, false, Constants.Messages.syncFailedMessage);
                    }

                    if (response != null && response.Data != null)
                    {
                        if (response.Data.Reports != null)
                        {
                            // Keeps only the local reports whose LockID the server still lists.
                            // For example, local 7, 8 and 9 against server 8 and 9 deletes report
                            // 7. If the server sends no Reports at all, the whole table is
                            // cleared.
                            var reportLockIDs = response.Data.Reports.Select(x => x.LockID);
                            var localDBLockIDs = Repository.Find<Report>().Select(x => x.LockID);
                            var lockIDToDelete = localDBLockIDs.Except(reportLockIDs);
                            Repository.Delete<Report>(x => lockIDToDelete.Contains(x.LockID));
                        }
                        else
                        {
                            Repository.DeleteAll<Report>();
                            
                        }
                    }

                    if (response == null || response.Data == null)
                    {
                        return new SyncResult(syncTime, false);
                    }

                    // The clone keeps page 1's facilities, users and reports. Later pages add only
                    // their Locks to the copy.
                    var responseCopy = response.Data.Clone();
                    
                    // Requests follow nextPage until the server returns none.
                    while (response.Data.nextPage != null)
                    {
                        response = await serialManager.SyncAsync(token, null, (int)response.Data.nextPage, numPerPage, cancellationTokenSource);

                        // A failed page stops the sync before any table is cleared, so the data
                        // stored earlier stays in place.
                        if (!response.IsSuccess)
                        {
                            return new SyncResult(syncTime, false, Fed.Constants.Messages.syncFailedMessage);
                        }

                        responseCopy.Locks.AddRange(response.Data.Locks);
                    }

                    // Tables are wiped only after every page has arrived, then refilled from the
                    // merged copy. Reports are not wiped, because they were reconciled above.
                    Repository.DeleteAll<Lock>();
                    Repository.DeleteAll<Facility>();
                    Repository.DeleteAll<User>();
                    UpdateDatabase(responseCopy);
                }

                // Set only here, from local time, in the form "HH:mm hrs, dd MMM yyyy". Every
                // earlier return carries the empty string.
                syncTime = DateTime.Now.ToString("HH:mm") + " hrs, " + DateTime.Now.ToString("dd MMM yyyy");

                if (response == null || response.Data == null)
                {
                    return new SyncResult(syncTime, false);
                }

                // After a first sync, response holds the last page read, so the flag comes from
                // that page.
                if (response.Data.CanAssignVacantUnits)
                {
                    return new SyncResult(syncTime, true);
                }
                else
                {
                    return new SyncResult(syncTime, false);
                }
            }
            catch (Exception)
            {
                // ignored
                return new SyncResult(string.Empty, false);
            }
        }

        /// <summary>
        /// For locks, reports, facilities and users in turn, each incoming item whose key (LockID,
        /// LockID, FacilityID, UserId) matches a stored row takes that row's DbId before
        /// SaveOrUpdate. SaveOrUpdate therefore sees the stored row's DbId. A null collection
        /// leaves its table untouched.
        /// </summary>
        private static void UpdateDatabase(SyncResponse syncResponse)
        {
            if (syncResponse == null)
                return;

            if (syncResponse.Locks != null)
            {
                var locks = Repository.Find<Lock>();
                // The lookup is skipped when the table is empty. Otherwise each incoming item does
                // a linear Find over the stored list.
                if (locks.Count > 0)
                {
                    foreach (var item in syncResponse.Locks)
                    {
                        var temp = locks.Find(o => o.LockID == item.LockID);
                        if (temp != null)
                            item.DbId = temp.DbId;
                    }
                }

                Repository.SaveOrUpdate(syncResponse.Locks);
            }

            if (syncResponse.Reports != null)
            {
                var reports = Repository.Find<Report>();
                if (reports.Count > 0)
                {
                    foreach (var item in syncResponse.Reports)
                    {
                        var temp = reports.Find(o => o.LockID == item.LockID);
                        if (temp != null)
                            item.DbId = temp.DbId;
                    }
                }

                Repository.SaveOrUpdate(syncResponse.Reports);
            }

            if (syncResponse.Facilities != null)
            {
                var facilities = Repository.Find<Facility>();
                if (facilities.Count > 0)
                {
                    foreach (var item in syncResponse.Facilities)
                    {
                        var temp = facilities.Find(o => o.FacilityID == item.FacilityID);
                        if (temp != null)
                            item.DbId = temp.DbId;
                    }
                }
                Repository.SaveOrUpdate(syncResponse.Facilities);
            }

            if (syncResponse.Users != null)
            {
                var users = Repository.Find<User>();
                if (users.Count > 0)
                {
                    foreach (var item in syncResponse.Users)
                    {
                        var temp = users.Find(o => o.UserId == item.UserId);
                        if (temp != null)
                            item.DbId = temp.DbId;
                    }
                }
                Repository.SaveOrUpdate(syncResponse.Users);
            }
        }

        /// <summary>
        /// Sends every queued email report in one request. Each SyncReportDetailsModel record
        /// becomes one entry holding its user and the SyncReportListModel rows that share its
        /// RecordID. With nothing queued it returns true without making a request. On failure it
        /// returns false and keeps the queue.
        /// </summary>
        public static async Task<bool> ReportSyncAsync(string token, CancellationTokenSource cancellationTokenSource = null)
        {
            var serialManager = new SerialManager();
            var syncReport = new List<SyncReportSendToModel>();
            var syncRecord = Repository.Find<SyncReportDetailsModel>();
            if (syncRecord.Count > 0)
            {
                foreach (var item in syncRecord)
                {
                    var list = Repository.Find<SyncReportListModel>(x => x.RecordID.Equals(item.RecordID));
                    syncReport.Add(new SyncReportSendToModel
                    {
                        locks = list,
                        userId = item.UserID
                    });
                }

                var response = await serialManager.EmailReportSyncAsync(token, syncReport, cancellationTokenSource);
                if (!response.IsSuccess)
                {
                    return false;
                }

                // The queue is cleared only after the server accepted it. Both tables are cleared
                // together, so no list rows remain without their record.
                Repository.DeleteAll<SyncReportListModel>();
                Repository.DeleteAll<SyncReportDetailsModel>();

                if (response.Data.Locks != null)
                {
                    foreach (var item in response.Data.Locks)
                    {
                        // Locks returned with the report result are stored one at a time. Lock's
                        // primary key is LockID.
                        Repository.InsertOrReplace(item);
                    }
                }
                return true;
            }
            return true;
        }
    }
}
