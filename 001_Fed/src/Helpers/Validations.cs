/*
 * Input checks for the sign-in and password screens. Each returns true with an empty message, or
 * false with the Messages text to show. The empty check runs first, so blank input never reports
 * the length or format message.
 */
namespace Fed.Helpers
{
    using Fed.Constants;
    using System.Text.RegularExpressions;

    public static class Validations
    {
        public static bool EmailValidation(string emailAddress, out string message)
        {
            // Something, "@", then a part with a dot in it: "user@example" fails.
            var regex = new Regex(@"^.+@.+\..+$");

            // Null and whitespace-only input get the empty message.
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                message = Constants.Messages.EmptyEmailMessage;
                return false;
            }

            if (!regex.IsMatch(emailAddress.Trim()))
            {
                message = Constants.Messages.InvalidEmailMessage;
                return false;
            }

            message = string.Empty;
            return true;
        }

        /// <summary>
        /// Length counts the raw string, spaces included. "abc12" (5 characters) fails, while six
        /// spaces followed by "a" passes because it is not all whitespace. Email input is trimmed;
        /// passwords are not.
        /// </summary>
        public static bool PasswordValidation(string password, out string message)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                message = Constants.Messages.EmptyPasswordMessage;
                return false;
            }

            if (password.Length < 6 || password.Length > 20)
            {
                message = Constants.Messages.InvalidPasswordMessage;
                return false;
            }

            message = string.Empty;
            return true;
        }

        /// <summary>
        /// Same rules as PasswordValidation. Only the empty-field message differs, naming the new
        /// password field.
        /// </summary>
        public static bool ResetPasswordValidation(string password, out string message)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                message = Constants.Messages.EmptyNewPasswordMessage;
                return false;
            }

            if (password.Length < 6 || password.Length > 20)
            {
                message = Constants.Messages.InvalidPasswordMessage;
                return false;
            }

            message = string.Empty;
            return true;
        }
    }
}
