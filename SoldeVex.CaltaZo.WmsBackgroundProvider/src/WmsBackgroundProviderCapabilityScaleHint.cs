namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
	/// <summary>
	/// The ScaleHint of a layer: the diagonal of one pixel in map units, from and up to.
	/// </summary>
	public class WmsBackgroundProviderCapabilityScaleHint
	{
		public string minScale = null;
		public string maxScale = null;
	}
}
