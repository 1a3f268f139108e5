namespace AlriTra.Services.DTO.Auth
{
    public class LocalAuthDTO
    {
        public string Email { get; private set; }
        public string Password { get; private set; }
        public string UserId { get; private set; }
        public string UserName { get; private set; }
        /// <summary>
        /// Properties have private setters, so values are fixed once the object is built.
        /// </summary>
        public LocalAuthDTO(string email, string password, string userId, string userName) //creates a new instance of a data transfer object with all the required fields
        {
            Email = email;
            Password = password;
            UserId = userId;
            UserName = userName;
        }
    }
}
