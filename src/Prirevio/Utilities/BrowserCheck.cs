/*
 * Answers browser-type queries with fixed values: never mobile, always desktop.
 */
namespace Prirevio.Utilities
{
    public static class BrowserCheck
    {
        public static bool IsMobileBrowser()
        {
            return false;
        }

        public static bool IsDesktopBrowser()
        {
            return true;
        }
    }
}
