/*
 * Immutable value naming a protection kind and optional draft details.
 */
namespace ValleLin.Client.Workflows;

public sealed record DraftProtectionSnapshot(
    DraftProtectionKind Kind,
    string? Title,
    string? EntityType,
    string? EntityKey);
