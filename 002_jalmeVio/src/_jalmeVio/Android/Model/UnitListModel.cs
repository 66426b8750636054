/*
 * Plain data record pairing a unit's name and lock code with its facility id and Lock.
 */
using Fed.Models.ServerResponses;

namespace _jalmeVio.Android.Model
{
    public class UnitListModel
    {
        public string UnitName { get; set; }
        public string LockCode { get; set; }
        public int FacilityId { get; set; }
        public Lock UnitLock { get; set; }
    }
}
