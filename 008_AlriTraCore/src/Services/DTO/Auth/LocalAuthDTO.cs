/*
 * Carries local sign-in credentials: Email and Password are fixed by the constructor, while UserId
 * and UserName can still be reassigned afterwards.
 */
namespace AlriTra.Core.Services.DTO.Auth
{
    public class LocalAuthDTO
    {
        public string Email { get; private set; }
        public string Password { get; private set; }

        public LocalAuthDTO(string email, string password, string userId, string userName)
        {
            this.Email = email;
            this.Password = password;
            this.UserId = userId;
            this.UserName = userName;
        }

        public string? UserId { get; set; }
        public string? UserName { get; set; }
    }
}
