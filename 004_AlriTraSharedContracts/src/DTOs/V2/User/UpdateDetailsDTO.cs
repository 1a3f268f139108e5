/*
 * Holds optional email, name and password changes; each defaults to null.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.DTOs.V2.User;

public record UpdateDetailsDTO(
    [EmailAddress] string? Email = null,
    string? Name = null,
    string? Password = null
);
