using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
	/// <summary>
	/// One layer of a Web Map Service with its boxes, scale hint, SRS and child layers; ScaleFrom
	/// and ScaleUpto (0: none) bound the scales at which it is shown.
	/// </summary>
	public class WmsBackgroundProviderCapabilityLayer
	{
		public string name = null;
		public string title = null;
		public WmsBackgroundProviderCapabilityBBox latLonBbox = null;
		[XmlArrayItem(typeof(WmsBackgroundProviderCapabilityBBox))]
		public ArrayList bboxArray = null;
		public WmsBackgroundProviderCapabilityScaleHint scaleHint = null;
		[XmlArrayItem(typeof(string))]
		public ArrayList srsArray = null;
		[XmlArrayItem(typeof(WmsBackgroundProviderCapabilityLayer))]
		public ArrayList childLayerList = null;
		public bool showLayer = true;
		public string ImageType = null;
		public int ScaleFrom = 0;
		public int ScaleUpto = 0;

		internal void AddChildLayers(List<WmsBackgroundProviderCapabilityLayer> layers)
		{
			if (childLayerList != null)
				foreach (WmsBackgroundProviderCapabilityLayer child in childLayerList)
				{
					layers.Add(child);
					child.AddChildLayers(layers);
				}
		}
	}
}
