namespace SoldeVex.CaltaZo.GpsBackground {
    /// <summary>
    /// Übersicht über die aktuell gehaltenen Kartenbereiche.
    /// </summary>
    public interface IGpsTileServer2 {
        /// <summary>
        /// Liefert die aktuell gehaltenen Karten.
        /// </summary>
        /// <returns>Beschreibung der Karten als Strings</returns>
        string[] GpsGetCurrentMaps();
    }
}
