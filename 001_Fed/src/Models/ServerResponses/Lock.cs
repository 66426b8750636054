/*
 * Lock record received from the server and stored locally. SecondaryLockStatus holds a code from
 * 1001 to 1008, which StatusLabel turns into the matching LockStatus name. Status drives Active
 * and Message. UnitNumberString hides the unit for statuses not tied to a unit. DbId is a local
 * field, which SyncHelper copies from a stored row with the same LockID.
 */
namespace Fed.Models.ServerResponses
{
    using SQLite;
    using System;
    using _jalmeVio.Interface;

    public class Lock : IEntity
    {
        /// <summary>
        /// LockID is the SQLite primary key, so a stored row is identified by the server's ID.
        /// </summary>
        [PrimaryKey]
        public int LockID { get; set; }
        public string SerialCode { get; set; }
        public string UnlockCode { get; set; }
        public int FacilityID { get; set; }
        public int UpdateSecondaryLockStatusTo { get; set; }
        public int SecondaryLockStatus { get; set; }

        /// <summary>
        /// Reverse of StatusHelper.NameToCodeConverter. A code outside 1001 to 1008, including 0,
        /// gives "NA". These labels are literals, so they must stay equal to the LockStatus texts
        /// for UnitNumberString and the converter to agree.
        /// </summary>
        public string StatusLabel
        {
            get
            {
                switch (this.SecondaryLockStatus)
                {
                    case 1001:
                        return "Available";
                    case 1002:
                        return "Lost";
                    case 1003:
                        return "Returned to Dropbox";
                    case 1004:
                        return "Assigned Overlock";
                    case 1005:
                        return "Assigned Vacant";
                    case 1006:
                        return "Tenant Using Lock";
                    case 1007:
                        return "Damaged";
                    case 1008:
                        return "Assigned Auction";
                    default:
                        return "NA";
                }

            }
        }

        public int Status { get; set; }

        /// <summary>
        /// Only Status 1 counts as active.
        /// </summary>
        public bool Active
        {
            get { return this.Status == 1; }
        }

        /// <summary>
        /// Reason text for an inactive lock. Statuses 2, 4 and 5 have specific texts; any other
        /// value, 1 included, gives the generic one.
        /// </summary>
        public string Message
        {
            get
            {
                switch (this.Status)
                {
                    case 2:
                        return "The lock has been suspended due to non-payment.";
                    case 4:
                        return "The lock has been deactivated as the facility is deactivated. If in error, contact support.";
                    case 5:
                        return "The lock has been deactivated. If in error, contact support.";
                    default:
                        return "Lock deactivated.";
                }
            }
        }

        /// <summary>
        /// Returns empty for Available, Lost, Damaged and Returned to Dropbox. Otherwise it returns
        /// UnitNumber, or empty when that is null or empty. For example, code 1005 with UnitNumber
        /// "B12" yields "B12", while code 1001 yields "".
        /// </summary>
        public string UnitNumberString
        {
            get
            {
                if (this.StatusLabel == "Available" || this.StatusLabel == "Lost" || this.StatusLabel == "Damaged" || this.StatusLabel == "Returned to Dropbox")
                    return string.Empty;
                else if(!string.IsNullOrEmpty(UnitNumber))
                    return UnitNumber;

                return string.Empty;
            }
        }

        public string UnitNumber { get; set; }
        public DateTime? UpdatedOn { get; set; }

        #region LOCAL PROPERTIES

        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }

        #endregion
    }
}
