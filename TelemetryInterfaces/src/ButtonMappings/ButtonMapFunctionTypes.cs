namespace TelemetryInterfaces.ButtonMappings
{
    /// <summary>
    /// What a mapped button does on the running dashboard. The number is kept in the user's saved
    /// button maps, so the values below must never change.
    /// </summary>
    public enum ButtonMapFunctionTypes
    {
        None = 0,
        NextPage = 1,
        PreviousPage = 2,
        NamedPage1 = 3,
        NamedPage2 = 4,
        NamedPage3 = 5,
        NamedPage4 = 6,
        NamedPage5 = 7,
        NamedPage6 = 8,
        NamedPage7 = 9,
        NamedPage8 = 10,
        NamedPage9 = 11,
        NamedPage10 = 12,
    }
}
