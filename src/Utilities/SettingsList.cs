namespace QuranApp.Utilities
{
    /// <summary>IDs of TableSettings rows that the code names.</summary>
    public enum SettingsList
    {
        readerVoice = 3
    }
}
