/*
 * Positional record pairing an email with a password; equality compares both values.
 */
namespace B2C.Contracts.DTOs;

public record CreateB2CUserDTO(string Email, string Pswrd);
