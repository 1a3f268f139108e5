/*
 * Event data carrying a free-text Cause string.
 */
using System;

namespace AlriTra.Core.Events
{
    public class UnauthorizedEventArg : EventArgs
    {
        public string Cause { get; init; }
    }
}
