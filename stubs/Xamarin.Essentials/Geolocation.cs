// Stand-in for Xamarin.Essentials.Geolocation: the device's position is the setting
// "StubLocation" ("lat,lon"), by default -33.8688,151.2093.
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(Read());
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            // Both calls read the setting and ignore the request, while Essentials asks the device
            // and may give null when no position is known.
            return Task.FromResult(Read());
        }

        private static Location Read()
        {
            StubData.ReadSettings().TryGetValue("StubLocation", out var text);
            var parts = (string.IsNullOrEmpty(text) ? "-33.8688,151.2093" : text).Split(',');
            return new Location
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            };
        }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }
    }

    public enum GeolocationAccuracy
    {
        Medium
    }
}
