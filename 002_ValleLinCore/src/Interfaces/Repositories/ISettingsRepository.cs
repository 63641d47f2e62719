using System.Collections.Generic;

namespace ValleLin.Core.Interfaces.Repositories
{
    /// <summary>
    /// Saved grid column layouts, keyed by grid name.
    /// </summary>
    public interface ISettingsRepository
    {
        void SaveSettings(string gridName, List<GridColumnSetting> settings);
        List<GridColumnSetting> LoadSettings(string gridName);
    }

    /// <summary>
    /// One saved column of a grid layout.
    /// </summary>
    public class GridColumnSetting { }
}
