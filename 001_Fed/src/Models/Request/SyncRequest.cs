/*
 * Request body holding an access token, plus the local DbId and UpdatedLocallyOn fields shared
 * with the other stored models.
 */
namespace Fed.Models.Request
{
    using System;
    using _jalmeVio.Interface;

    public class SyncRequest : IEntity
    {
        public string accessToken { get; set; }
        
        #region LOCAL PROPERTIES

        public int DbId { get; set; }
        public DateTime UpdatedLocallyOn { get; set; }

        #endregion
    }
}
