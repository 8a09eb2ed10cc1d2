/*
 * Holds the configuration path of the application host level.
 */
namespace WebRoot {
    internal static class WebRootPaths {
        internal const string AppHostRootPath = "MACHINE/WEBROOT/APPHOST";
    }
}
