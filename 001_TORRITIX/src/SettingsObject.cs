namespace TORRITIX
{
    /// <summary>
    /// Holds a settings key that subclasses assign; the base class itself never sets it, so it
    /// stays null unless they do.
    /// </summary>
    public class SettingsObject
    {
        protected string settingsKey;
        public string GetSettingsKey() => settingsKey;
    }
}
