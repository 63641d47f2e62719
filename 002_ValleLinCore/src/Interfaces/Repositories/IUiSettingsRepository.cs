/*
 * Declares string key-value storage for UI settings through two pairs of get and save calls, both
 * keyed by a string.
 */
namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IUiSettingsRepository
    {
        string Get(string uiKey);
        void Save(string uiKey, string uiValue);

        string GetSetting(string key);
        void SetSetting(string key, string value);
    }
}
