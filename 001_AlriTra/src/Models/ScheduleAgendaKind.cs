/*
 * Kinds of agenda entry: play, break, or no-play.
 */
namespace AlriTra.Models;

public enum ScheduleAgendaKind
{
    Play,
    Break,
    NoPlay,
}
