/*
 * Defines local rows and an upload payload for sync reports. One row, keyed by an auto-incremented
 * RecordID, holds a facility and a user. Lock rows carry a RecordID and the status to request. A
 * wrapper pairs a list of lock rows with a user ID. In the lock rows, UpdatedOn is read-only and
 * formats UpdatedLocallyOn as yyyy-MM-ddTHH:mm:ss.
 */
using _jalmeVio.Interface;
using SQLite;
using System;

namespace Fed.Models
{
    public class SyncReportDetailsModel : IEntity
    {
        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }

        /// <summary>
        /// SQLite assigns this ID on insert, so new rows can leave it 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RecordID { get; set; }
        public int FacilityID { get; set; }
        public int UserID { get; set; }
    }


    public class SyncReportListModel : IEntity
    {
        public int RecordID { get; set; }
        public int LockID { get; set; }
        public int FacilityID { get; set; }
        public int UpdateSecondaryLockStatusTo { get; set; }
        public string UpdatedOn
        {
            get { return UpdatedLocallyOn.ToString("s"); }
        }
        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }
    }

    public class SyncReportModel : IEntity
    {
        public int RecordID { get; set; }
        public int LockId { get; set; }
        public int FacilityID { get; set; }
        public int UpdateSecondaryLockStatusTo { get; set; }
        public string UpdatedOn
        {
            get { return UpdatedLocallyOn.ToString("s"); }
        }
        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }
    }

    public class SyncReportSendToModel
    {
        public System.Collections.Generic.List<SyncReportListModel> locks { get; set; }
        public int userId { get; set; }
    }
}
