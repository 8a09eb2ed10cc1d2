/*
 * Paths holding %HOME% tokens, which point at real files only after environment variables are
 * expanded, plus a slot-name variable.
 */
namespace Swap {
    internal static class SwapPaths {
        internal const string SwapSlotNameVariable = "WEBSITE_SWAP_SLOTNAME";
        internal const string AutoSwapLockPath = "%HOME%\\site\\locks\\autoswap.lock";
        internal const string WebConfigPath = "%HOME%\\site\\wwwroot\\web.config";
    }
}
