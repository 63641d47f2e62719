using ValleLin.Core.Interfaces.Repositories;

namespace ValleLin.Client;

/// <summary>
/// String settings by key: Get/Save for UI settings, GetSetting/SetSetting for application
/// settings. Values travel as JSON strings; a missing value reads as "".
/// </summary>
public class UiSettingsApiClient : ApiClientBase, IUiSettingsRepository
{
    public UiSettingsApiClient(HttpClient http) : base(http) { }

    public string Get(string uiKey) => Get<string>($"api/settings/ui/{Uri.EscapeDataString(uiKey)}") ?? "";
    public void Save(string uiKey, string uiValue) => Put($"api/settings/ui/{Uri.EscapeDataString(uiKey)}", uiValue);

    public string GetSetting(string key) => Get<string>($"api/settings/app/{Uri.EscapeDataString(key)}") ?? "";
    public void SetSetting(string key, string value) => Put($"api/settings/app/{Uri.EscapeDataString(key)}", value);
}
