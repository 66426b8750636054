/*
 * SQLite row for a lock's unlock code and unit, keyed by LockID. UpdatedOn is read-only and is
 * computed from UpdatedLocallyOn in the sortable "s" format, yyyy-MM-ddTHH:mm:ss with no zone
 * suffix.
 */
using _jalmeVio.Interface;
using SQLite;
using System;

namespace Fed.Models
{
    public class SerialCodeDetailsModel : IEntity
    {
        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }

        [PrimaryKey]
        public int LockID { get; set; }
        public int FacilityID { get; set; }
        public int SecondaryLockStatus { get; set; }
        public string UnlockCode { get; set; }
        public string UnitNumber { get; set; }
        public string UpdatedOn
        {
            get { return UpdatedLocallyOn.ToString("s"); }
        }
    }
}
