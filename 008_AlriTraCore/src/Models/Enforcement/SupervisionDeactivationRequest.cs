/*
 * Carries a UTC request time and a Windows user name.
 */
namespace AlriTra.Core.Models.Enforcement
{
    public sealed class SupervisionDeactivationRequest
    {
        public DateTime RequestedAtUtc { get; set; }

        public string WindowsUserName { get; set; } = string.Empty;
    }
}
