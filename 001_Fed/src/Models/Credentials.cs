/*
 * Holds an email and password pair as two plain string properties.
 */
namespace Fed.Models
{
    public class Credentials
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
