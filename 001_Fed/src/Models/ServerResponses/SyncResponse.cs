/*
 * Models the paged sync payload and the entities it carries, and keeps SQLite-friendly
 * comma-joined string columns in step with the array properties that JSON fills. Facility and User
 * hold each list twice, as an array and as a string backing field, and setting either side
 * rewrites the other. SQLite skips the [Ignore] arrays and stores the strings, while JSON skips
 * only the strings marked [JsonIgnore]. Report turns its flags into a requested status code, and
 * LockModel and Report map numeric codes to display text.
 */
using System;
using System.Collections.Generic;
using _jalmeVio.Interface;
using Newtonsoft.Json;
using SQLite;

namespace Fed.Models.ServerResponses
{
    public class SyncResponse
    {
        public int? nextPage { get; set; }
        public int? page { get; set; }
        public bool CanAssignVacantUnits { get; set; }
        public List<Facility> Facilities { get; set; }
        public List<User> Users { get; set; }
        public List<Report> Reports { get; set; }
        public List<Lock> Locks { get; set; }


        /// <summary>
        /// Makes a deep copy by a JSON round trip, so the copy shares no lists with the original.
        /// Get-only properties such as Report.StatusLabel are written out but not read back,
        /// because they have no setter. The JsonIgnore strings are rebuilt through their array
        /// setters.
        /// </summary>
        public SyncResponse Clone()
        {
            return JsonConvert.DeserializeObject<SyncResponse>(JsonConvert.SerializeObject(this));
        }
    }

    /// <summary>
    /// Carries the same paging fields as SyncResponse but holds only lock records as LockModel.
    /// </summary>
    public class SyncLockResponse
    {
        public int? nextPage { get; set; }
        public int? page { get; set; }
        public bool CanAssignVacantUnits { get; set; }
        public List<LockModel> Locks { get; set; }
    }

    public class LockModel : IEntity
    {
        public int LockID { get; set; }
        public string SerialCode { get; set; }
        public string UnlockCode { get; set; }
        public int FacilityID { get; set; }
        public int UpdateSecondaryLockStatusTo { get; set; }
        public int SecondaryLockStatus { get; set; }
        public int Status { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Chooses text from Status: codes 2, 4 and 5 each get their own message, and any other
        /// value, such as 1 or 3, falls back to "Lock deactivated.".
        /// </summary>
        public string Message
        {
            get
            {
                switch (Status)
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
        public string UnitNumber { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }
    }

    public class Facility : IEntity
    {
        /// <summary>
        /// Each list has an array field and a comma-joined string field. The setters below keep
        /// every pair in step, so assign through the properties, never one field alone.
        /// </summary>
        private string[] _unitNumbers;
        private string _unitNumbersString;
        private string[] _delinquentUnits;
        private string _delinquentUnitsString;
        private string _vacantUnitsString;
        private string[] _vacantUnits;

        [PrimaryKey]
        public int FacilityID { get; set; }
        public string FacilityName { get; set; }

        /// <summary>
        /// SQLite stores UnitNumbersString in place of this array. A null array also nulls the
        /// string, and an empty array gives an empty string. Example: {"A1","B2"} becomes "A1,B2".
        /// </summary>
        [Ignore]
        public string[] UnitNumbers
        {
            get => _unitNumbers;
            set
            {
                _unitNumbers = value;
                _unitNumbersString = value == null ? null : string.Join(",", value);
            }
        }
        /// <summary>
        /// Hidden from JSON, so the server's array drives it. Null or empty parses to a zero-length
        /// array, not null, so a null array that goes through the database comes back empty.
        /// </summary>
        [JsonIgnore]
        public string UnitNumbersString
        {
            get => _unitNumbersString;
            set
            {
                _unitNumbersString = value;
                _unitNumbers = string.IsNullOrEmpty(value) ? new string[0] : value.Split(',');
            }
        }

        [Ignore]
        public string[] DelinquentUnits
        {
            get => _delinquentUnits;
            set
            {
                _delinquentUnits = value;
                _delinquentUnitsString = value == null ? null : string.Join(",", value);
            }
        }

        [Ignore]
        public string[] VacantUnits
        {
            get => _vacantUnits;
            set
            {
                _vacantUnits = value;
                _vacantUnitsString = value == null ? null : string.Join(",", value);
            }
        }

        /// <summary>
        /// Unlike UnitNumbersString, this property and VacantUnitsString carry no JsonIgnore, so
        /// JSON writes both the array form and the string form of these lists.
        /// </summary>
        public string DelinquentUnitsString
        {
            get => _delinquentUnitsString;
            set
            {
                _delinquentUnitsString = value;
                _delinquentUnits = string.IsNullOrEmpty(value) ? new string[0] : value.Split(',');
            }
        }

        public string VacantUnitsString
        {
            get => _vacantUnitsString;
            set
            {
                _vacantUnitsString = value;
                _vacantUnits = string.IsNullOrEmpty(value) ? new string[0] : value.Split(',');
            }
        }
        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }
    }

    public class User : IEntity
    {
        private int[] _facilityIDs;
        private string _facilityIDsString;

        [PrimaryKey]
        public int UserId { get; set; }
        public bool Active { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// SQLite stores FacilityIDsString in place of this array. Example: {3, 17} is stored as
        /// "3,17".
        /// </summary>
        [Ignore]
        public int[] FacilityIDs
        {
            get { return _facilityIDs; }
            set
            {
                _facilityIDs = value;
                _facilityIDsString = value == null ? null : string.Join(",", value);
            }
        }

        [JsonIgnore]
        public string FacilityIDsString
        {
            get => _facilityIDsString;
            set
            {
                _facilityIDsString = value;
                // Each piece goes through int.Parse. A value with an empty piece, such as "3," or
                // "3,,4", throws FormatException here.
                _facilityIDs = string.IsNullOrEmpty(value) ? new int[0] : Array.ConvertAll(value.Split(','), s => int.Parse(s));
            }
        }

        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }
    }

    /// <summary>
    /// Report row for one lock. LockID is the primary key, so the local table holds at most one row
    /// per lock.
    /// </summary>
    public class Report : IEntity
    {
        [PrimaryKey]
        public int LockID { get; set; }
        public int SecondaryLockStatus { get; set; }
        public string SerialCode { get; set; }
        public string UnitNumber { get; set; }
        public string FacilityID { get; set; }
        public string UpdatedOn { get; set; }
        public int DbId { get; set; }

        /// <summary>
        /// Maps the secondary status codes 1001 to 1008 to labels. Any other value, including 0,
        /// reads "NA".
        /// </summary>
        public string StatusLabel
        {
            get
            {
                switch (SecondaryLockStatus)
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

        public DateTime UpdatedLocallyOn { get; set; }

        /// <summary>
        /// These flags are independent, so several may be true at once. UpdateSecondaryLockStatusTo
        /// settles that by a fixed priority.
        /// </summary>
        public bool IsAvailable { get; set; }
        public bool IsLost { get; set; }
        public bool InUse { get; set; }
        public bool IsDamaged { get; set; }

        /// <summary>
        /// Must be true for any flag to produce a status request. Otherwise the requested status
        /// stays 0.
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// Returns 0 when IsChanged is false. Otherwise it returns the code of the first set flag
        /// in the order IsAvailable 1001, IsLost 1002, InUse 1006, IsDamaged 1007, and 0 if none is
        /// set. Example: IsChanged with IsLost and IsDamaged both true gives 1002. Codes 1003 to
        /// 1005 and 1008 never come from here. [Ignore] keeps it out of SQLite, but JSON still
        /// writes it.
        /// </summary>
        [Ignore]
        public int UpdateSecondaryLockStatusTo
        {
            get
            {
                if (!IsChanged)
                    return 0;
                else
                {
                    if (IsAvailable)
                    {
                        return 1001;
                    }
                    else
                    {
                        if (IsLost)
                        {
                            return 1002;
                        }
                        else
                        {
                            if (InUse)
                            {
                                return 1006;
                            }
                            else
                            {
                                if (IsDamaged)
                                {
                                    return 1007;
                                }
                                else
                                {
                                    return 0;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
