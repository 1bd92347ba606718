namespace ZenleRix
{
    /// <summary>
    /// Where GalmetecPrefs keeps a value: scrambled in PlayerPrefs, in a plain file, or in an
    /// encrypted file (for large values such as cached data).
    /// </summary>
    public enum ContainerType
    {
        Prefs,
        File,
        FileEncrypted
    }
}
