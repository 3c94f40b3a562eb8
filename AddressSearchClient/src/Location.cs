/*
 * Holds one search hit: a name and a coordinate pair. These default to an empty string and 0.0
 * until GazetteerSearch fills them from a query row.
 */
namespace AddressSearchClient
{
    class Location
    {
        #region variables
        private double latitude = 0.0;
        private double longitude = 0.0;
        private string name = "";
        #endregion

        #region properties
        public double Latitude
        {
            get { return this.latitude; }
            set { this.latitude = value; }
        }

        public double Longitude
        {
            get { return this.longitude; }
            set { this.longitude = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        #endregion
    }
}
