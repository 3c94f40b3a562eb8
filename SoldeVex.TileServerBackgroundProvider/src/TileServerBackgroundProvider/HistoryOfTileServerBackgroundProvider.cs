/*
 * Holds a client identifier and a German-language release history for the tile server background
 * provider as static strings, with no logic of its own. The history text runs newest release first
 * and is assembled by concatenation so that it ends up as one multi-line string.
 */
namespace SoldeVex.TileServerBackgroundProvider
{
    public class HistoryOfTileServerBackgroundProvider
    {
        /// <summary>
        /// Per the history below, an identifier set in the environment is appended to
        /// "CaltaZo-GTS-" and may hold only unaccented letters, digits, hyphen and underscore, 5
        /// to 20 characters.
        /// </summary>
        public static readonly string UserAgent = "CaltaZo-GTS-Beispiel";
        /// <summary>
        /// Each release starts a line with its four-part number and a dash, and continuation lines
        /// are indented by ten spaces so the descriptions line up. Every line ends with "\r\n"
        /// except the last, so the text splits cleanly on Windows line breaks and has no trailing
        /// empty line.
        /// </summary>
        public static readonly string HISTORY =
  "HISTORIE\r\n" +
  "CaltaZo/Gina\r\n" +
  "5.0.0.0 - Komplette Überarbeitung. Erlaubt nun feste Zoomstufen, das Anzeigen von Zwischenergebnissen und das Abrufen\r\n" +
  "          der Höhen über den Elevation Manager.\r\n" +
  "4.4.0.0 - Absturz im Dialog \"Seite einrichten\" weil Abbruchbedingungen im TileServer Endlosschleifen zulassen.\r\n" +
  "4.3.0.0 - Fehler im Caching berichtigt.\r\n" +
  "4.2.0.0 - Die alte Cache-Struktur wird jetzt flotter aufgeräumt. Bei jedem Zugriff auf ein Hintergrundbild wird eine\r\n" +
  "          Zeitzugabe von 0.5 Sekunden erlaubt, damit der Cache im Hintergrund in die neue Struktur überführt werden kann.\r\n" +
  "          Die alten Verzeichnisse werden gelöscht. Pro Zugriff werden 20 bis 40 Dateien an die neue Position verschoben.\r\n" +
  "          Der UserAgent für die Kennzeichnung des Clients kann jetzt im Environment gesetzt werden. Die Zeichenkette wird\r\n" +
  "          an «CaltaZo-GTS-» angehängt und darf nur Buchstaben (ohne Umlaute), Zahlen, Binde- und Unterstrich enthalten.\r\n" +
  "          Minimal 5, maximal 20 Zeichen!\r\n" +
  "4.1.0.0 - UTM-Koordinaten sprengen nach Umrechnung schnell den Rahmen der geografischen Koordinaten. Die starke Verzerrung\r\n" +
  "          führt zu unbrauchbaren Hintergrundbildern. Das wird jetzt durch ein leeres Bild veranschaulicht.\r\n" +
  "4.0.0.0 - Kacheln werden jetzt so gecached, wie sie auch im Tileserver liegen. Der alte Cache wird nach und nach \r\n" +
  "          aufgeräumt und an die neue Position verschoben, bei jedem Aufruf einer Kachel im alten Cache. Die erste\r\n" +
  "          Ebene hat nun nur noch 19 Verzeichnisse (0-18). Allerdings wird es etwas dauern, bis alle alten Verzeichnisse\r\n" +
  "          auch tatsächlich verschwunden sind.\r\n" +
  "3.0.0.0 - Unterstützt die Entzerrung von Bildern für UTM-Systeme, erlaubt dadurch die Anwendung von UTM-Koordinaten\r\n" +
  "          und OSM-Kacheln als Hintergrundbild für ganz Europa.\r\n" +
  "2.1.0.0 - Unterstützt das IGpsProgramInformation Interface.\r\n" +
  "2.0.1.0 - Exception fangen, wenn nach dem Ende der Applikation der Empfänger ungültig ist.\r\n" +
  "2.0.0.0 - Version für CaltaZo/Gina mit asynchroner Anforderung von Bildern.\r\n" +
  "1.1.0.0 - Unterstützung für EPSG:3857.\r\n" +
  "1.0.0.0 - Erste Version ohne asynchrone Aufrufe.";

    }
}
