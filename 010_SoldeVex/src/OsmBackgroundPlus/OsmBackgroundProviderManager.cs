using System.Drawing;
using SoldeVex.CaltaZo.GpsBackground;
using SoldeVex.Mathematics;
using SoldeVex.Utilities;

namespace SoldeVex.OsmBackgroundPlus {
    /// <summary>
    /// Signature of the image callback; userdata and xmlDocument are those given with the request.
    /// </summary>
    public delegate void ObpmImageCallbackHandler(OsmBackgroundProviderManager obpm, Image image, object userdata, string xmlDocument);
}
