/*
 * Display names of the secondary lock statuses. StatusHelper maps each one to a numeric code, and
 * Lock.StatusLabel turns those codes back into the same text.
 */
namespace Fed.Constants
{
    public static class LockStatus
    {
        public const string Available = "Available";
        public const string Lost = "Lost";
        public const string ReturnToDropbox = "Returned to Dropbox";
        public const string AssignedOverLock = "Assigned Overlock";
        public const string AssignedVacant = "Assigned Vacant";
        public const string TenantUsingLock = "Tenant Using Lock";
        public const string Damaged = "Damaged";
        public const string AssignedAuction = "Assigned Auction";
    }
}
