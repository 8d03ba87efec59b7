/*
 * Holds one map marker's type, latitude and longitude, as strings.
 */
namespace Model
{
    /// <summary>
    /// 地圖標記
    /// </summary>
    public class PlaceModel
    {
        public string PlaceType { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
