/*
 * Declares empty internal logout request and response types that hold no data.
 */
namespace AlriTra.Core.Services.DTO.Auth
{

    internal class LogoutRequestDTO
    {

    }
    internal class LogoutResponseDTO
    {

    }
}
