namespace SoldeVex.CaltaZo.GpsBackground {

    /// <summary>
    /// Anforderung von Bildern über Zoomstufe und Mittelpunkt.
    /// </summary>
    public interface IGpsTileServer {
        /// <summary>
        /// Fordert ein Bild für den Bildschirm an.
        /// </summary>
        void GpsGetScreenBitmap(string xmlDocument, object userdata, int canvasWidth, int canvasHeight,
            int zoom, double utmEast, double utmNorth);
        /// <summary>
        /// Fordert ein Bild für den Drucker an.
        /// </summary>
        void GpsGetPrinterBitmap(string xmlDocument, object userdata, int canvasWidth,
            int canvasHeight, int zoom, double utmEast, double utmNorth);
        /// <summary>
        /// Liefert den Maßstab für eine Zoomstufe an einer Position.
        /// </summary>
        double GpsGetScale(int zoomstufe, double utmEast, double utmNorth);
    }
}
