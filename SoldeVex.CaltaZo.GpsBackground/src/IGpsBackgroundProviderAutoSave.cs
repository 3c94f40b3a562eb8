namespace SoldeVex.CaltaZo.GpsBackground {
    /// <summary>
    /// Automatisches Speichern nach Übernahme des Settings-Dialoges.
    /// </summary>
    public interface IGpsBackgroundProviderAutoSave {
        void GpsIgnoreAutoSave();
        /// <summary>
        /// Reports whether settings accepted in the dialog still need saving.
        /// </summary>
        bool GpsPendingAutoSave {
            get;
        }
    }
}
