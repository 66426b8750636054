/*
 * Server reply type for a password reset; it declares no members.
 */
namespace Fed.Models.ServerResponses
{
    public class ForgotPasswordResponse
    {

    }
}
