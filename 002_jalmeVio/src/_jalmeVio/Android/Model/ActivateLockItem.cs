/*
 * Plain data record for a lock activation entry: local id, serial code, facility text, numeric
 * unlock code and status flag.
 */
namespace _jalmeVio.Android.Model
{
    public class ActivateLockItem
    {
        public int LocalId { get; set; }
        public string SerialCode { get; set; }
        public string FacilityAssigned { get; set; }
        public int UnlockCode { get; set; }
        public bool LockStatus { get; set; }
    }
}
