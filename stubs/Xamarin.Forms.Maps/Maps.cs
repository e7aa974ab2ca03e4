// Stand-in for Xamarin.Forms.Maps (Map, Pin, Position, MapSpan, Geocoder): Map is a view that keeps its pins and region; Geocoder replaces the geocoding server with $SELNONIX_DATA/places.json ({ "place name": [lat, lon] }).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public enum PinType
    {
        Place
    }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public PinType Type { get; set; }
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();

        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// The region is stored at once. In Xamarin.Forms.Maps, VisibleRegion is set later by the
        /// platform map once it has moved, and it stays null until then.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
        }
    }

    public class Geocoder
    {
        // Every place whose name appears in the address (ignoring case), longest name first.
        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            string file = DatiDispositivo.Percorso("places.json");
            if (address == null || !File.Exists(file))
            {
                return Task.FromResult(Enumerable.Empty<Position>());
            }
            var luoghi = JsonConvert.DeserializeObject<Dictionary<string, double[]>>(File.ReadAllText(file)) ?? new Dictionary<string, double[]>();
            IEnumerable<Position> trovati = luoghi
                .Where(l => address.IndexOf(l.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(l => l.Key.Length)
                .Select(l => new Position(l.Value[0], l.Value[1]))
                .ToList();
            return Task.FromResult(trovati);
        }
    }
}
