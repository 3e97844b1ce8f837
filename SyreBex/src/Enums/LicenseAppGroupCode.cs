namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

#pragma warning disable CS1591
    public enum LicenseAppGroupCode
        {
        /// <summary>
        /// SelroLix takes the value 1 implicitly, so reordering these members changes the stored
        /// codes.
        /// </summary>
        LanteTor = 0,
        SelroLix,
        }
#pragma warning restore

    //-------------------------------------------------------------------------------

    }
