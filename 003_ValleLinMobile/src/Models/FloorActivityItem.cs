/*
 * Immutable record of one timestamped activity event on a production line.
 */
namespace ValleLin.Mobile.Models;

public sealed record FloorActivityItem(
    DateTimeOffset OccurredAt,
    string Line,
    string Title,
    string Detail,
    string Tone);
