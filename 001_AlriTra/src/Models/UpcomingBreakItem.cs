/*
 * Immutable value record carrying the title, glyph and detail text for one upcoming break.
 */
using System.Runtime.CompilerServices;

namespace AlriTra.Models;
public sealed record UpcomingBreakItem(string Title, string Glyph, string Detail);
