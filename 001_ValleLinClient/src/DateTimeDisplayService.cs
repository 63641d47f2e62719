/*
 * Formats UTC timestamps for display, either as UTC or in one local time zone, and converts
 * displayed values back to UTC. Output uses a chosen format pattern and an optional zone suffix.
 * Settings come from Load or TryConfigure, and both validate the format first, so Mode,
 * FormatPattern and ShowZoneSuffix change together or not at all. TryFormatPreview renders with
 * candidate settings and leaves the current ones unchanged. The time zone is fixed at
 * construction.
 */
using ValleLin.Core.Interfaces.Repositories;

namespace ValleLin.Client;

/// <summary>
/// Shared display policy for persisted UTC timestamps.
/// Storage remains UTC; callers provide the exact storage representation they need.
/// </summary>
public sealed class DateTimeDisplayService
{
    public const string SettingKey = "UI_DateTimeDisplayMode";
    public const string FormatSettingKey = "UI_DateTimeFormat";
    public const string ShowZoneSettingKey = "UI_DateTimeShowZone";
    public const string LocalMode = "Local";
    public const string UtcMode = "UTC";
    public const string DefaultFormat = "yyyy-MM-dd HH:mm";

    private readonly TimeZoneInfo _localTimeZone;

    public string Mode { get; private set; } = LocalMode;
    public string FormatPattern { get; private set; } = DefaultFormat;

    public DateTimeDisplayService(TimeZoneInfo? localTimeZone = null)
    {
        // When no zone is given, the machine's local zone is used. Passing a zone makes the output
        // independent of the machine.
        _localTimeZone = localTimeZone ?? TimeZoneInfo.Local;
    }

    public bool ShowZoneSuffix { get; private set; }

    public bool ShowsUtc => string.Equals(Mode, UtcMode, StringComparison.OrdinalIgnoreCase);
    public string LocalModeLabel => $"Local time ({LocalOffsetLabel(DateTime.UtcNow)})";
    public string DisplayModeLabel => ShowsUtc ? UtcMode : LocalModeLabel;

    public void Load(IUiSettingsRepository settings)
    {
        // Only the text "true", in any case, turns the suffix on; a missing or other value leaves
        // it off.
        var showZoneSuffix = string.Equals(
            settings.GetSetting(ShowZoneSettingKey),
            "true",
            StringComparison.OrdinalIgnoreCase);
        if (!TryConfigure(
                settings.GetSetting(SettingKey),
                settings.GetSetting(FormatSettingKey),
                showZoneSuffix,
                out _))
        {
            // A failed TryConfigure changes nothing, so without this reset the values from an
            // earlier Load would remain.
            Mode = LocalMode;
            FormatPattern = DefaultFormat;
            ShowZoneSuffix = false;
        }
    }

    /// <summary>
    /// Changes only the mode; any value other than UTC becomes Local.
    /// </summary>
    public void SetMode(string? mode) => Mode = NormalizeMode(mode);

    public bool TryConfigure(string? mode, string? format, bool showZoneSuffix, out string error)
    {
        // A blank format means DefaultFormat.
        var trimmed = string.IsNullOrWhiteSpace(format) ? DefaultFormat : format.Trim();
        if (!TryValidateFormat(trimmed, out error)) return false;
        Mode = NormalizeMode(mode);
        FormatPattern = trimmed;
        ShowZoneSuffix = showZoneSuffix;
        return true;
    }

    /// <summary>
    /// Null, blank and unknown values all map to Local. Only "utc" in any case, after trimming,
    /// maps to UTC.
    /// </summary>
    public static string NormalizeMode(string? mode) => string.Equals(mode?.Trim(), UtcMode, StringComparison.OrdinalIgnoreCase)
        ? UtcMode
        : LocalMode;

    public static bool TryValidateFormat(string? format, out string error)
    {
        var trimmed = string.IsNullOrWhiteSpace(format) ? DefaultFormat : format.Trim();
        // The 80-character limit applies to the trimmed pattern.
        if (trimmed.Length > 80) { error = "Format must be 80 characters or fewer."; return false; }
        // A pattern is accepted whenever formatting the current time with it does not throw
        // FormatException.
        try { DateTime.UtcNow.ToString(trimmed); error = string.Empty; return true; }
        catch (FormatException ex) { error = $"Invalid date/time format: {ex.Message}"; return false; }
    }

    public bool TryFormatPreview(DateTime value, string? mode, string? format, bool showZoneSuffix, out string preview, out string error)
    {
        var trimmed = string.IsNullOrWhiteSpace(format) ? DefaultFormat : format.Trim();
        if (!TryValidateFormat(trimmed, out error)) { preview = string.Empty; return false; }
        preview = FormatCore(value, NormalizeMode(mode), trimmed, showZoneSuffix);
        return true;
    }

    /// <summary>
    /// An explicit format overrides FormatPattern for this call only and is not validated here.
    /// Mode and suffix still come from the current settings.
    /// </summary>
    public string FormatDateTime(DateTime value, string? format = null) => FormatCore(value, Mode, format ?? FormatPattern, ShowZoneSuffix);

    private string FormatCore(DateTime value, string mode, string format, bool showZoneSuffix)
    {
        // An Unspecified kind is taken to be UTC already, because stored timestamps are UTC.
        var utc = NormalizeUtc(value);
        var usesUtc = string.Equals(mode, UtcMode, StringComparison.OrdinalIgnoreCase);
        var converted = usesUtc ? utc : TimeZoneInfo.ConvertTimeFromUtc(utc, _localTimeZone);
        // The offset is computed for the timestamp's own instant, so a value in a daylight-saving
        // period shows that period's offset. For example, a zone five hours behind UTC gives "
        // UTC-05:00".
        var suffix = !showZoneSuffix ? string.Empty : usesUtc ? " UTC" : $" {LocalOffsetLabel(utc)}";
        return converted.ToString(format) + suffix;
    }

    public string FormatDateTime(DateTime? value, string? format = null)
        => value.HasValue ? FormatDateTime(value.Value, format) : string.Empty;

    /// <summary>Converts a displayed date/time to its UTC timestamp.</summary>
    public DateTime ToUtc(DateTime displayValue)
    {
        // In UTC mode the value is only stamped as UTC, without shifting.
        if (ShowsUtc)
            return DateTime.SpecifyKind(displayValue, DateTimeKind.Utc);
        // The kind is reset to Unspecified because ConvertTimeToUtc throws when a Local or Utc
        // kind does not match the source zone.
        var localDisplayValue = DateTime.SpecifyKind(displayValue, DateTimeKind.Unspecified);
        return TimeZoneInfo.ConvertTimeToUtc(localDisplayValue, _localTimeZone);
    }

    private static DateTime NormalizeUtc(DateTime value) => value.Kind switch
    {
        DateTimeKind.Utc => value,
        DateTimeKind.Local => value.ToUniversalTime(),
        _ => DateTime.SpecifyKind(value, DateTimeKind.Utc)
    };

    /// <summary>
    /// Duration() gives the absolute offset, so the sign is added separately. For example, -5:30
    /// becomes "UTC-05:30".
    /// </summary>
    private string LocalOffsetLabel(DateTime utc)
    {
        var offset = _localTimeZone.GetUtcOffset(utc);
        var sign = offset < TimeSpan.Zero ? "-" : "+";
        var magnitude = offset.Duration();
        return $"UTC{sign}{magnitude:hh\\:mm}";
    }
}
