namespace AlriTra.Core.Services.DTO.V2.User;

/// <summary>
/// Request payload for parent password verification.
/// </summary>
/// <param name="UserId">User identifier.</param>
/// <param name="Password">Password attempt in plain text.</param>
public record VerifyParentPasswordDTO(string UserId, string Password);
