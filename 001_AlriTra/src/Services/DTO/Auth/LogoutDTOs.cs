/*
 * Declares empty request and response types for logout; neither carries any fields.
 */
namespace AlriTra.Services.DTO.Auth;

// Requests/Responses
internal class LogoutRequestDTO;
internal class LogoutResponseDTO;
