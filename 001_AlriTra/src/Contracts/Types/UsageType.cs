/*
 * Screen or game usage, each tagged with a Description attribute.
 */
using System.ComponentModel;

namespace AlriTra.Contracts.Types;

public enum UsageType
{
	[Description("Screen")]
	Screen,
	[Description("Game")]
	Game
}
