namespace AlriTra.Core.Services.DTO.V2.User
{
    /// <summary>
    /// Result of a profile picture upload.
    /// </summary>
    public record UploadPictureResult(bool Success, string? PictureUrl, string? ErrorMessage);
}
