/*
 * Account calls to the REST service: sign-in, sign-out, forgotten password, password reset and
 * token exchange. Each method builds a request body or query, joins Messages.Web.BaseUrl with its
 * endpoint and awaits RestAPI, returning the result wrapper unchanged. Each manager keeps only the
 * RestAPI instance created in its constructor. Login and logout accept a cancellation source; the
 * password and token calls do not.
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

    public class LoginManager
    {
        private RestAPI RestAPI;

        public LoginManager()
        {
            this.RestAPI = new RestAPI();
        }

        public async Task<IRestResult<LoginResponse>> LoginAsync(string email, string password, CancellationTokenSource cancellationTokenSource = null)
        {
            var JSON = new Credentials
            {
                Email = email,
                Password = password
            };

            // The body is a Credentials object holding the email and password exactly as given,
            // with no trimming.
            return await RestAPI.PostAsync<LoginResponse>(path: Path.Combine(Messages.Web.BaseUrl, Messages.Web.LoginEndPoint),
                                                          requestObject: JSON,
                                                          cancellationTokenSource: cancellationTokenSource);
        }

        public async Task<IRestResult<LoginResponse>> LogoutAsync(string accessToken, CancellationTokenSource cancellationTokenSource = null)
        {
            // Logout reuses LoginResponse as its body, filled with only the access token. The
            // reply is also parsed as LoginResponse.
            var JSON = new LoginResponse
            {
                AccessToken = accessToken
            };

            return await RestAPI.PostAsync<LoginResponse>(path: Path.Combine(Constants.Messages.Web.BaseUrl, Constants.Messages.Web.LogoutEndPoint),
                                                          requestObject: JSON,
                cancellationTokenSource: cancellationTokenSource);
        }

        public async Task<IRestResult<EmptyResponse>> ForgotPasswordAsync(string email)
        {
            // The anonymous type's member names, such as email, token and password, become the
            // body's field names.
            var JSON = new
            {
                email = email
            };

            return await RestAPI.PostAsync<EmptyResponse>(path: Path.Combine(Messages.Web.BaseUrl, Messages.Web.ForgotPasswordEndPoint), requestObject: JSON);
        }

        public async Task<IRestResult<EmptyResponse>> ResetPasswordAsync(string token, string password)
        {
            var JSON = new
            {
                token = token,
                password = password
            };

            return await RestAPI.PostAsync<EmptyResponse>(path: Path.Combine(Messages.Web.BaseUrl, Messages.Web.ResetPasswordEndPoint), requestObject: JSON);
        }
            
        /// <summary>
        /// The only GET call here. The token travels as a query parameter named "token", and the
        /// reply is read as a LoginResponse, the same type sign-in returns.
        /// </summary>
        public async Task<IRestResult<LoginResponse>> ExchangeTokenAsync(string token)
        {
            var parameters = new Dictionary<string, string>
            {
                { "token", token }
            };

            return await RestAPI.GetAsync<LoginResponse>(
                path: Path.Combine(Messages.Web.BaseUrl, Messages.Web.ExchangeTokenEndPoint),
                parameters: parameters);
        }
    }
}
