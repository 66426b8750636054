/*
 * Server reply that carries only the access token string.
 */
namespace Fed.Models.ServerResponses
{
    public class LoginResponse
    {
        public string AccessToken { get; set; }
    }
}
