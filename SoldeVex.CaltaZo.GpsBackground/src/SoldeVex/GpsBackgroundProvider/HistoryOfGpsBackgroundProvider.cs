namespace SoldeVex.GpsBackgroundProvider {
    /// <summary>
    /// Versionsgeschichte und User-Agent.
    /// </summary>
    public class HistoryOfGpsBackgroundProvider {
        /// <summary>
        /// Für HTTP-Requests verwendeter "User-Agent".
        /// </summary>
        public static readonly string UserAgent = "CaltaZo-GTS-Client";
        /// <summary>
        /// Geschichte der einzelnen Versionen in Memo-Form.
        /// </summary>
        public static readonly string HISTORY =
            "HISTORIE\r\n" +
            "CaltaZo/Gina\r\n" +
            "2.0.1.0 - Exception fangen, wenn nach dem Ende der Applikation der Empfänger ungültig ist.\r\n" +
            "2.0.0.0 - Version für CaltaZo/Gina mit asynchroner Anforderung von Bildern.\r\n" +
            "1.1.0.0 - Unterstützung für EPSG:3857.\r\n" +
            "1.0.0.0 - Erste Version ohne asynchrone Aufrufe.";
    }
}
