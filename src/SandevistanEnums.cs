namespace SandevistanMod
{
    public enum SandevistanLanguage
    {
        Russian,
        English
    }

    // The F6 menu lists the modes in this order and casts its grid index to the mode.
    public enum SandevistanColorMode
    {
        EdgerunnersGradient,
        CyberpunkCyan,
        ArasakaRed,
        MilitechGold,
        NetrunnerPurple,
        CustomSingle,
        CustomGradient
    }
}
