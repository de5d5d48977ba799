/*
 * Gathers device and environment queries such as screen size, locales, device id and model, IP
 * address, persistent path and version, with time and random indices inherited from IPlatformTime
 * and IPlatformRandomizer.
 */
namespace Platform {
    public interface IPlatformStuff : IPlatformTime, IPlatformRandomizer {
        string persistentPath { get; }
        string version { get; }
        int getScreenWidth();
        int getScreenHeight();
        string getDefaultLocale();
        string getCurrentLocale();
        string getDeviceId();
        string getDeviceModel();
        string getIPAddress();
        void unloadUnusedAssets(bool gcCollect = false);
    }
}
