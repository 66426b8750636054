/*
 * REST calls for lock data: two-way sync, sending email reports, onboarding locks and logging that
 * an unlock code was revealed. Each method puts its arguments into an anonymous body along with
 * the access token. It then sends that body through RestAPI to Messages.Web.BaseUrl plus its
 * endpoint and returns the result wrapper as it is. SyncHelper drives SyncAsync and
 * EmailReportSyncAsync. The cancellation source is forwarded to each request.
 */
namespace Fed.Managers
{
    using Fed.Constants;
    using Fed.Models;
    using Fed.Models.ServerResponses;
    using Fed.Services;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    public class SerialManager
    {
        private RestAPI RestAPI;

        public SerialManager()
        {
            this.RestAPI = new RestAPI();
        }

        /// <summary>
        /// Sync is a PUT. list carries local edits, while page and numPerPage select a slice of the
        /// download. SyncHelper sends edits with page 1 and size 0, then pages through the full
        /// download with list null and size 5000.
        /// </summary>
        public async Task<IRestResult<SyncResponse>> SyncAsync(
            string accessToken,
            List<SerialCodeDetailsModel> list = null,
            int page = 1,
            int numPerPage = 0,
            CancellationTokenSource cancellationTokenSource = null)
        {
            var JSON = new
            {
                accessToken = accessToken,
                page = page,
                numPerPage = numPerPage,
                list = list
            };

            return await RestAPI.PutAsync<SyncResponse>(
                path: Path.Combine(Messages.Web.BaseUrl, Messages.Web.SyncEndPoint),
                cancellationTokenSource: cancellationTokenSource,
                requestObject: JSON);
        }

        /// <summary>
        /// sendTo holds one entry per queued report. The reply is a SyncResponse whose Locks
        /// SyncHelper stores.
        /// </summary>
        public async Task<IRestResult<SyncResponse>> EmailReportSyncAsync(
            string accessToken,
            List<SyncReportSendToModel> sendTo,
            CancellationTokenSource cancellationTokenSource = null)
        {
            var JSON = new
            {
                accessToken = accessToken,
                sendTo = sendTo
            };

            return await RestAPI.PostAsync<SyncResponse>(path: Path.Combine(Constants.Messages.Web.BaseUrl, Constants.Messages.Web.EmailReportEndPoint), requestObject: JSON, cancellationTokenSource: cancellationTokenSource);
        }

        /// <summary>
        /// Sends serial code and facility pairs for onboarding. Both this call and the reveal log
        /// return a SyncLockResponse.
        /// </summary>
        public async Task<IRestResult<SyncLockResponse>> ActivateLockSyncAsync(
            string accessToken,
            List<OnboardLock> locks,
            CancellationTokenSource cancellationTokenSource = null)
        {
            var JSON = new
            {
                accessToken = accessToken,
                locks = locks
            };

            return await RestAPI.PostAsync<SyncLockResponse>(path: Path.Combine(Constants.Messages.Web.BaseUrl, Constants.Messages.Web.ActivateLockEndPoint), requestObject: JSON, cancellationTokenSource: cancellationTokenSource);
        }

        /// <summary>
        /// Takes full Lock objects rather than IDs.
        /// </summary>
        public async Task<IRestResult<SyncLockResponse>> LogRevealLockCombination(
            string accessToken,
            List<Lock> locks,
            CancellationTokenSource cancellationTokenSource = null)
        {
            var JSON = new
            {
                accessToken = accessToken,
                locks = locks
            };

            return await RestAPI.PostAsync<SyncLockResponse>(path: Path.Combine(Constants.Messages.Web.BaseUrl, Constants.Messages.Web.LogRevealLockCombinationEndPoint), requestObject: JSON, cancellationTokenSource: cancellationTokenSource);
        }
    }
}
