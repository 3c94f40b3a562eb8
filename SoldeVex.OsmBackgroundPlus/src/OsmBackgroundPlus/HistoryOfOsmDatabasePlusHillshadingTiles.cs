/*
 * Holds two static string constants, a user-agent value and a version history text; the class has
 * no behavior or state.
 */
using System;

namespace SoldeVex.OsmBackgroundPlus {
    public class HistoryOfOsmDatabasePlusHillshadingTiles {
        public HistoryOfOsmDatabasePlusHillshadingTiles() {
        }
        public static readonly string UserAgent = "CaltaZo-GTS-Example";
        public static readonly string HISTORY = "HISTORIE\r\nCaltaZo/Gina\r\n1.0.0.0 - Erste Version ohne Drucken.";
    }
}
