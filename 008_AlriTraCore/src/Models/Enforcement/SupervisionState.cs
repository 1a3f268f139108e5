/*
 * Holds the UTC activation time and Windows user name.
 */
using System;

namespace AlriTra.Core.Models.Enforcement
{
    public sealed class SupervisionState
    {
        public DateTime ActivatedAtUtc { get; set; }

        public string WindowsUserName { get; set; } = string.Empty;
    }
}
