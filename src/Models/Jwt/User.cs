/*
 * Holds a user name, full name, password and role string.
 */
namespace Api.Models.Jwt
{
    public class User
    {
        public string UserName { get; set; }

        public string FullName { get; set; }

        public string Password { get; set; }

        public string UserRole { get; set; }
    }
}
