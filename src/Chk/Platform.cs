namespace GTAStoriesTex.Chk
{
    /// <summary>
    /// ChkTests checks that each test archive reads back as the platform it was written for.
    /// </summary>
    public enum Platform
    {
        PSP,
        PS2
    }
}
