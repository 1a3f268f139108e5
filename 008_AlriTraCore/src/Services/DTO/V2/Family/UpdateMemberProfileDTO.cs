using System.ComponentModel.DataAnnotations;

namespace AlriTra.Core.Services.DTO.V2.Family;

/// <summary>Request body for account-level profile updates PATCH/PUT me v2/family.</summary>
public class UpdateMemberProfileDTO {
  /// <summary>
  /// Both fields may be null; EmailAddress treats null as valid.
  /// </summary>
  public string Name { get; set; }

  [EmailAddress]
  public string Email { get; set; }
}
