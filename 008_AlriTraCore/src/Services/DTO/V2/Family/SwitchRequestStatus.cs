/*
 * Lists family switch request states; Pending, declared first, is the default.
 */
namespace AlriTra.Core.Services.DTO.V2.Family;

public enum SwitchRequestStatus
{
    Pending,
    Approved,
    Denied,
    Expired,
    Cancelled
}
