namespace LanteTor
{
    /// <summary>
    /// FontAwesome Solid glyphs used by the XAML pages.
    /// </summary>
    public static class Icons
    {
        /// <summary>
        /// Sign in (right-to-bracket)
        /// </summary>
        public const string Login = "\uf2f6";
    }
}
