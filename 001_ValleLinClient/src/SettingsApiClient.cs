/*
 * Loads and saves per-grid column settings at api/settings/grid/{name}. The grid name is escaped
 * so it stays a single path segment.
 */
using ValleLin.Core.Interfaces.Repositories;

namespace ValleLin.Client;

public class SettingsApiClient : ApiClientBase, ISettingsRepository
{
    public SettingsApiClient(HttpClient http) : base(http) { }
    public List<GridColumnSetting> LoadSettings(string gridName)
        => GetList<GridColumnSetting>($"api/settings/grid/{Uri.EscapeDataString(gridName)}");
    public void SaveSettings(string gridName, List<GridColumnSetting> s)
        => Post($"api/settings/grid/{Uri.EscapeDataString(gridName)}", s);
}
