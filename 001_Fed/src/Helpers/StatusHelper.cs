/*
 * Converts a secondary lock status name from LockStatus into its numeric code, 1001 to 1008 in
 * declaration order. Lock.StatusLabel performs the reverse mapping.
 */
namespace Fed.Helpers
{
    using Fed.Constants;
    public static class StatusHelper
    {
        public static int NameToCodeConverter(string status)
        {
            switch (status)
            {
                case LockStatus.Available:
                    return 1001;
                case LockStatus.Lost:
                    return 1002;
                case LockStatus.ReturnToDropbox:
                    return 1003;
                case LockStatus.AssignedOverLock:
                    return 1004;
                case LockStatus.AssignedVacant:
                    return 1005;
                case LockStatus.TenantUsingLock:
                    return 1006;
                case LockStatus.Damaged:
                    return 1007;
                case LockStatus.AssignedAuction:
                    return 1008;
                // Unknown names, null and Lock's "NA" label all return 0.
                default:
                    return 0;
            }
        }
    }
}
