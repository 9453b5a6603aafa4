// Stands in for Xamarin.Forms.Maps: a Map that keeps its region and IsShowingUser, no drawing.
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

    public struct Distance
    {
        public double Meters { get; private set; }

        public static Distance FromMiles(double miles)
        {
            return new Distance { Meters = miles * 1609.344 };
        }
    }

    public class MapSpan
    {
        public Position Center { get; private set; }
        public Distance Radius { get; private set; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan { Center = center, Radius = radius };
        }
    }

    public class Map : View
    {
        public bool IsShowingUser { get; set; }

        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Stores the span at once; in Xamarin.Forms.Maps VisibleRegion follows the native map
        /// after it moves.
        /// </summary>
        public void MoveToRegion(MapSpan region)
        {
            VisibleRegion = region;
        }
    }
}
