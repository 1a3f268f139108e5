namespace AlriTra.Core.Services.DTO.Auth
{
    /// <summary>
    /// Claims read from an access token: the object id (oid), the e-mail and the subject.
    /// </summary>
    public class UserJwtDTO
    {
        public string? Odi { get; set; }
        public string? Email { get; set; }
        public string? Sub { get; set; }
    }
}
