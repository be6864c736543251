/*
 * Holds the Printing module's version as a constant string.
 */
namespace Printing
{
    public static class PrintingConstants
    {
        public const string PrintingModuleVersion = "1.0";
    }
}
