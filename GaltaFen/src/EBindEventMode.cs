namespace GaltaFen
{
    /// <summary>
    /// When a text box bound by IniHelper writes its text to the INI file.
    /// </summary>
    public enum EBindEventMode
    {
        /// <summary>On the Return key.</summary>
        Enter,
        /// <summary>On every change of the text.</summary>
        TextChanged
    }
}
