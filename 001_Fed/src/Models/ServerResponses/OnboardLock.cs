/*
 * Serial code and facility pair sent when onboarding locks.
 */
namespace Fed.Models.ServerResponses
{
    public class OnboardLock
    {
        public string SerialCode { get; set; }
        public int FacilityID { get; set; }
    }
}
