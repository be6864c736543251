namespace Printing
{
    /// <summary>
    /// Translation keys of the module.
    /// </summary>
    public static class LocalizationConstants
    {
        public const string PrintSubMenuHeader = "PrintSubMenuHeader";
    }
}
