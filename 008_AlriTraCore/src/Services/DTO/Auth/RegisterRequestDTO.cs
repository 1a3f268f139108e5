/*
 * Holds the email and password for a registration, built either empty for deserialization or
 * directly from two values.
 */
using System.Diagnostics.CodeAnalysis;

namespace AlriTra.Core.Services.DTO.Auth
{
    [ExcludeFromCodeCoverage]
    public class RegisterRequestDTO
    {
        public string Email { get; set; }
        public string Password { get; set; }



        public RegisterRequestDTO()
        {
            // Required for deserialization
        }
        /// <summary>
        /// The first argument, named username, is stored as Email.
        /// </summary>
        public RegisterRequestDTO(string username, string password)
        {
            this.Email = username;
            this.Password = password;
        }
    }
}
