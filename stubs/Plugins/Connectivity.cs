// Stand-in for Plugin.Connectivity (CrossConnectivity): connected unless setting
// "StubNetworkOff" is true.
using Plugin.Settings;

namespace Plugin.Connectivity
{
    /// <summary>
    /// Entry point of the connectivity plugin.
    /// </summary>
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        public bool IsConnected => !CrossSettings.Current.GetValueOrDefault("StubNetworkOff", false);
    }
}
