namespace SoldeVex.CaltaZo.GpsBackground {
    /// <summary>
    /// Stellt Informationen bezüglich GpsXmlData bereit.
    /// </summary>
    public interface IGpsProgramInformation {
        /// <summary>
        /// XML-Daten des Programms.
        /// </summary>
        string GpsXmlData {
            // Exchanges the program's XML data between host and provider.
            get;
            set;
        }
    }
}
