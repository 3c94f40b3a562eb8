using System.Collections.Generic;

namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
	/// <summary>
	/// The capabilities of one registered Web Map Service, as WmsBackgroundProviderRegistry writes
	/// and reads them with its XmlSerializer.
	/// </summary>
	public class WmsBackgroundProviderCapability
	{
		public string url = "";
		public string registryName = "";
		public string wmsVersion = null;
		public string Copyrighttext = null;
		public string CopyrightDruck = null;
		public WmsBackgroundProviderCapabilityLayer rootLayer = null;
		public string[] imageMimeTypeArr = null;
		public string[] errorTextFormatArr = null;

		/// <summary>
		/// The layers below the root layer, depth first.
		/// </summary>
		public WmsBackgroundProviderCapabilityLayer[] GetWmsLayerArray()
		{
			List<WmsBackgroundProviderCapabilityLayer> layers = new List<WmsBackgroundProviderCapabilityLayer>();
			if (rootLayer != null)
				rootLayer.AddChildLayers(layers);
			return layers.ToArray();
		}
	}
}
