/*
 * Connects a host map application to WMS 1.1.0/1.1.1 servers and supplies map images as a
 * background. Registering a URL fetches its GetCapabilities document, shows the service's licence
 * terms and parses the layer tree into a capability, which the registry stores under a name. The
 * service in use is held in m_currentWMS, together with its chosen layers and coordinate system.
 * It is set in one of three ways: by the selection dialog, by restoring InitialXmlData, or by an
 * automatic match of the requested extent and scale inside WmsBackgroundProviderGetMapCall. Each
 * map call builds a GetMap URL and starts an asynchronous request. The response image, the result
 * document and the caller's user data go to a host method named earlier through
 * GpsSetImageCallbackName, invoked by reflection; failures go to the error callback. Without a
 * caller and a callback name, images are fetched but delivered to no one.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using SoldeVex.Mathematics;
using SoldeVex.Utilities;

namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
	public class WmsBackgroundProviderServices
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The coordinate system the host wants, remembered here so it can be applied to whichever
		/// service is chosen later: at restore, at dialog selection or at automatic selection. A
		/// bare "UTM" means the zone is derived from each request's eastings.
		/// </summary>
		private string m_crsName = "UTM"; // initialValue im caltaZo

		/// <summary>
		/// One caller object serves both callbacks, so setting either the image or the error
		/// callback replaces the caller used by the other.
		/// </summary>
		private object m_theCaller = null;
		/// <summary>
		/// Handed back unchanged as an argument of every image and error callback.
		/// </summary>
		private object m_theCallersData = null;
		private string m_gpsImageCallbackName = null;
		private string m_gpsErrorCallbackName = null;
		/// <summary>
		/// The result document built by the most recent ComputeWmsMapImage call; it is sent with
		/// both the image callback and the error callback.
		/// </summary>
		private string m_xmlDocument = null;
		/// <summary>
		/// The service in use. While it is null, WmsBackgroundProviderGetMapCall searches the
		/// registry for a matching service and stores the first match here.
		/// </summary>
		private WmsBackgroundProviderCapabilityExtension m_currentWMS = null;
		
		/// <summary>
		/// Pairs a registry capability with the working state for one use of it: the subset of
		/// layers to request, the accepted coordinate system name and the zone.
		/// </summary>
		private class WmsBackgroundProviderCapabilityExtension
		{
			/// <summary>
			/// Stays null until SetCoordinateSystemName accepts a name; ComputeWmsMapImage turns
			/// this value into the SRS of the GetMap request.
			/// </summary>
			public string m_crsName;

			public WmsBackgroundProviderCapability Capability;
			public List<WmsBackgroundProviderCapabilityLayer> LayerList; // ausgewählten Layer des aktuellen WmsBackgroundProviderCapability
			public int Zone;

			public WmsBackgroundProviderCapabilityExtension(WmsBackgroundProviderCapability capability)
			{
				this.Capability = capability;
				this.LayerList = new List<WmsBackgroundProviderCapabilityLayer>();
			}

			/// <summary>
			/// Any name starting with UTM (in any case) and the exact name LAEA-Europe are accepted
			/// without looking at the layers. Any other name must match an SRS entry of some layer
			/// in LayerList, ignoring case. On false the previously accepted name is kept.
			/// </summary>
			public bool SetCoordinateSystemName(string crsName)
			{
				if (crsName != null)
				{
					if (crsName.StartsWith("UTM", StringComparison.InvariantCultureIgnoreCase))
					{
						m_crsName = crsName;
						return true;
					}
					else if (crsName == "LAEA-Europe")
					{
						m_crsName = crsName;
						return true;
					}
					else if (this.LayerList != null)
					{
						// The first matching SRS entry wins, and the layer's own spelling is
						// stored: given "epsg:4326" while a layer lists "EPSG:4326", the stored
						// name is "EPSG:4326".
						foreach (WmsBackgroundProviderCapabilityLayer wmsBackgroundProviderCapabilityLayer in this.LayerList)
						{
							foreach (string srs in wmsBackgroundProviderCapabilityLayer.srsArray)
								if (String.Compare(srs, crsName, true) == 0)
							{
									log.Info("SetCoordinateSystemName: " + crsName);
									m_crsName = srs;
								return true;
							}
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Walks an ordered array of candidate services together with the size of the request they
		/// were found for.
		/// </summary>
		private class ExecutionManager
		{
			private WmsBackgroundProviderCapabilityExtension[] m_bestMatchWmsCapExts;
			private int m_index = -1;

			public int CanvasWidth;
			public int CanvasHeight;
			public double UtmNorth;
			public double UtmSouth;

			public ExecutionManager(WmsBackgroundProviderCapabilityExtension[] bestMatchWmsCapExts, int canvasWidth, int canvasHeight, double utmNorth, double utmSouth)
			{
				this.m_bestMatchWmsCapExts = bestMatchWmsCapExts;
				this.CanvasWidth = canvasWidth;
				this.CanvasHeight = canvasHeight;
				this.UtmNorth = utmNorth;
				this.UtmSouth = utmSouth;
			}

			/// <summary>
			/// The cursor starts at -1, so the first call returns element 0; once the array is
			/// exhausted every call returns null while BestIndex keeps counting up.
			/// </summary>
			public WmsBackgroundProviderCapabilityExtension NextBestMatchWmsCapExt()
			{
				if (++m_index < m_bestMatchWmsCapExts.Length)
					return m_bestMatchWmsCapExts[this.m_index];
				return null;
			}

			public int BestIndex
			{
				get { return this.m_index; }
			}
		}

		/// <summary>
		/// Added by Load only when the URL has no query, or when the URL ends in a bare question
		/// mark.
		/// </summary>
		private static string s_capabilityRequestParams = "REQUEST=GetCapabilities&VERSION=1.1.1&SERVICE=WMS";

		/// <summary>
		/// Developer's aid hashtable - to be used for debugging purposes only!
		/// </summary>
		public Hashtable DevelopersAid = new Hashtable();

		public WmsBackgroundProviderServices()
		{
		}

		/// <summary>
		/// Sets the name of the coordinate system to be used for all map requests.
		/// </summary>
		/// <returns>true ... if the coordinate system is supported; false otherwise.</returns>
		public bool GpsSetCoordinateSystemName(string crsName)
		{
			// The name is stored before it is checked, so it is remembered even when this returns
			// false, and is applied once a service is selected later. With no service selected the
			// result is false.
			this.m_crsName = crsName;
			if (this.m_currentWMS != null)
			{
				if (this.m_currentWMS.SetCoordinateSystemName(crsName))
				{
					return true;
				}
			}
			return false;
		}

		public void GpsSetImageCallbackName(object theCaller, string gpsImageCallbackName)
		{
			// Both setters write the shared m_theCaller, so the image and error callbacks must
			// belong to the same object.
			this.m_theCaller = theCaller;
			this.m_gpsImageCallbackName = gpsImageCallbackName;
		}

		public void GpsSetErrorCallbackName(object theCaller, string gpsErrorCallbackName)
		{
			this.m_theCaller = theCaller;
			this.m_gpsErrorCallbackName = gpsErrorCallbackName;
		}

		/// <summary>
		/// Stored as is and passed as an argument of both callbacks; it has no getter.
		/// </summary>
		public object Userdata
		{
			set { this.m_theCallersData = value; }
		}

		public string InitialXmlData
		{
			get
			{
				try
				{
					// The field is read once into a local, so the whole document describes a
					// single service even if another call replaces m_currentWMS meanwhile.
					WmsBackgroundProviderCapabilityExtension wmsCapEx = m_currentWMS;
					if (wmsCapEx != null)
					{
						WmsBackgroundProviderCapability wms = wmsCapEx.Capability;

						StringBuilder sb = new StringBuilder(5000);
						XmlStringWriter xmlWriter = new XmlStringWriter();

						sb.Append(xmlWriter.OpenTag("WMS", "name", wms.registryName, "version", wms.wmsVersion));
						sb.Append(xmlWriter.InlineTag("url", wms.url));
						if (wms.Copyrighttext != null || (wms.CopyrightDruck != null))
						{
							sb.Append(xmlWriter.OpenTag("Copyright"));
							// Screen and printer texts are split at CR or LF with empty pieces
							// dropped, so "A\r\nB" gives two line elements; a block is written
							// only when its first line passes IsValid.
							var copys = wms.Copyrighttext?.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
							if (copys != null && copys.Length > 0 && copys[0].IsValid())
							{
								sb.Append(xmlWriter.OpenTag("Screen"));
								foreach (string copy in copys) sb.Append(xmlWriter.InlineTag("line", copy));
								sb.Append(xmlWriter.CloseTag());
							}
							copys = wms.CopyrightDruck?.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
							if (copys != null && copys.Length > 0 && copys[0].IsValid())
							{
								sb.Append(xmlWriter.OpenTag("Printer"));
								foreach (string copy in copys) sb.Append(xmlWriter.InlineTag("line", copy));
								sb.Append(xmlWriter.CloseTag());
							}
							sb.Append(xmlWriter.CloseTag());
						}
						// Layers --------------------------------------------
						{
							WmsBackgroundProviderCapabilityLayer rootLayer = wms.rootLayer;

							// The crs attribute is always the literal "(undefined)", and only the
							// root's direct children are written. The setter therefore restores
							// shown flags, image types and titles for the direct children alone.
							sb.Append(xmlWriter.OpenTag("RootLayer", "name", rootLayer.name, "crs", "(undefined)"));
							sb.Append(xmlWriter.Output("attribs", "imageType", rootLayer.ImageType, "show", rootLayer.showLayer ? "1" : "0", "title", rootLayer.title));

							foreach (WmsBackgroundProviderCapabilityLayer layer in rootLayer.childLayerList)
							{
								sb.Append(xmlWriter.OpenTag("Layer", "name", layer.name));
								sb.Append(xmlWriter.Output("attribs", "imageType", layer.ImageType, "show", layer.showLayer ? "1" : "0", "title", layer.title));
								sb.Append(xmlWriter.CloseTag());
							}

							sb.Append(xmlWriter.CloseTag());

						}
						sb.Append(xmlWriter.CloseTag());
						// The returned text has no XML declaration.
						return sb.ToString();
					}
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
				// Null means that no service is selected or that building the document threw; the
				// exception is logged.
				return null;
			}
			set
			{
				// The value is also kept in DevelopersAid, and that stored copy is what gets
				// parsed.
				if (value != null)
				{
					this.DevelopersAid["Initial WMS Data"] = value;
					string xmlText = DevelopersAid["Initial WMS Data"] as string;
					if (xmlText != null)
					{
						try
						{
							XmlDocument xmlDoc = new XmlDocument();
							xmlDoc.LoadXml(xmlText);

							List<WmsBackgroundProviderCapability> wmsCapExArray = new List<WmsBackgroundProviderCapability>();
							List<XmlNode> unidentifiedWmsArray = new List<XmlNode>();

							// A document has a single root element, so this finds a node only when
							// that root is named WMS, as the getter writes it.
							XmlNodeList wmsNodeList = xmlDoc.SelectNodes("WMS");

							if (wmsNodeList != null)
							{
								log.Info("WMS Initialisierung: Es wurde(n) " + wmsNodeList.Count + " Knoten bereitgestellt.");

								// Saved services are matched by registry name against a fresh read
								// of the registry; state is restored onto these capability
								// objects.
								WmsBackgroundProviderCapability[] capabilityArray = new WmsBackgroundProviderRegistry().GetAllWmsBackgroundProviderCapabilities();

								foreach (XmlNode wmsNode in wmsNodeList)
								{
									// If the count has not grown after the search, no registry
									// entry matched this node's name.
									int copyCount = wmsCapExArray.Count;

									// A node without a name attribute throws here; the exception
									// is caught at the end of the setter and logged, and nothing
									// after it is restored.
									string theName = wmsNode.Attributes["name"].Value;

									if (capabilityArray != null)
									{
										foreach (WmsBackgroundProviderCapability capEx in capabilityArray)
											if (capEx.registryName == theName)
											{
												log.Info("WMS " + theName + " identifiziert.");

												WmsBackgroundProviderCapabilityExtension wmsCapEx = m_currentWMS = new WmsBackgroundProviderCapabilityExtension(capEx);

												string theUrl = null;
												XmlNode theUrlNode = wmsNode.SelectSingleNode("url");
												if (theUrlNode != null)
												{
													theUrl = theUrlNode.InnerText;
													// A differing URL only produces a warning; the
													// registry's URL stays in effect.
													if (theUrl != capEx.url)
														log.Warn("WMS " + theName + ": \"" + theUrl + "\" und \"" + capEx.url + "\" stimmen nicht überein!");
												}

												// copy text
												string theCopy = null;
												XmlNode copyNode = wmsNode.SelectSingleNode("Copyright");
												if (copyNode != null)
												{
													XmlNode theNode = copyNode.SelectSingleNode("Screen");
													if (theNode != null) copyNode = theNode;
													XmlNodeList lineNodeList = copyNode.SelectNodes("line");
													if (lineNodeList != null)
													{
														foreach (XmlNode lineNode in lineNodeList)
														{
															if (theCopy != null) theCopy += Environment.NewLine;
															theCopy += lineNode.InnerText;
														}
													}
												}
												capEx.Copyrighttext = theCopy;

												WmsBackgroundProviderCapabilityLayer rootLayer = capEx.rootLayer;

												if (rootLayer != null)
												{
													XmlNode theRootLayerNode = wmsNode.SelectSingleNode("RootLayer");
													if (theRootLayerNode != null)
													{
														string rootLayerName = theRootLayerNode.Attributes["name"].Value;
														XmlNode attribsNode = theRootLayerNode.SelectSingleNode("attribs");
														if (attribsNode != null)
														{
															if (rootLayerName != rootLayer.name)
																log.Warn("WMS " + theName + ": Die Namen des Root-Layers \"" + rootLayerName + "\" und \"" + rootLayer.name + "\" stimmen nicht überein!");
															// A missing show, imageType or title attribute
															// throws here and ends the restore through the outer
															// catch.
															rootLayer.showLayer = attribsNode.Attributes["show"].Value == "1";
															rootLayer.ImageType = attribsNode.Attributes["imageType"].Value;
															rootLayer.title = attribsNode.Attributes["title"].Value;
														}
														XmlNodeList theLayerNodeList = theRootLayerNode.SelectNodes("Layer");
														if (theLayerNodeList != null && rootLayer.childLayerList != null)
														{
															List<WmsBackgroundProviderCapabilityLayer> theLayerList = new List<WmsBackgroundProviderCapabilityLayer>();

															// Each saved Layer node is matched by name against
															// the root's direct children. The order of the saved
															// document decides the order of the collected shown
															// layers.
															foreach (XmlNode layerNode in theLayerNodeList)
															{
																string layerName = layerNode.Attributes["name"].Value;
																foreach (WmsBackgroundProviderCapabilityLayer wmsLayer in rootLayer.childLayerList)
																	if (layerName == wmsLayer.name)
																	{
																		XmlNode layerAttribsNode = layerNode.SelectSingleNode("attribs");
																		if (layerAttribsNode != null)
																		{
																			wmsLayer.showLayer = layerAttribsNode.Attributes["show"].Value == "1";
																			wmsLayer.ImageType = layerAttribsNode.Attributes["imageType"].Value;
																			wmsLayer.title = layerAttribsNode.Attributes["title"].Value;
																		}
																		if (wmsLayer.showLayer)
																			theLayerList.Add(wmsLayer);
																	}
															}
															// The layer list is replaced and the remembered
															// coordinate system applied only in this branch,
															// that is, when the saved root has Layer nodes and
															// the capability has a child list.
															wmsCapEx.LayerList = theLayerList;
															m_currentWMS.SetCoordinateSystemName(m_crsName);
														}
													}
													else log.Warn("WMS Initialisierung: Es wurde kein Root-Layer gefunden.");
												}
												else log.Warn("WMS Capabilities: Es wurde kein Root-Layer gefunden.");

												wmsCapExArray.Add(capEx);
												break;
											}
									}

									// A saved service no longer found in the registry is only
									// logged; the rest of the document is still processed.
									if (copyCount == wmsCapExArray.Count)//name wurde nicht identifiziert
										unidentifiedWmsArray.Add(wmsNode);
								}

								if (unidentifiedWmsArray.Count > 0)// wurden nicht alle früheren WMS wiedergefunden?
								{
									foreach (XmlNode wmsNode in unidentifiedWmsArray)
										log.Warn("Der folgende WMS konnte nicht initialisiert werden: " + wmsNode.Attributes["name"].Value);
								}
							}
						}
						catch (Exception e)
						{
							log.Warn(e);
						}
					}
				}
			}
		}

		public string XmlData
		{
			get
			{
				try
				{
					StringBuilder sb = new StringBuilder(500);

					XmlStringWriter xmlWriter = new XmlStringWriter("ISO-8859-1");

					sb.Append(xmlWriter.InitialString);
					sb.Append(xmlWriter.OpenTag("GpsBackgroundProvider", "nickname", "WMS"));
					sb.Append(xmlWriter.InlineTag("Name", "WmsBackgroundProviderNC"));
					sb.Append(xmlWriter.InlineTag("Guid", "09E7FE1B-3D8A-40E3-B134-B15758660875"));
					sb.Append(xmlWriter.InlineTag("Description", "Von einem Web Map Service (WMS) gezeichnete Karte."));

					WmsBackgroundProviderServices.WmsBackgroundProviderCapabilityExtension wmsCapEx = m_currentWMS;
					if (wmsCapEx != null)
					{
						if (wmsCapEx.Capability.Copyrighttext != null)
						{
							var copys = wmsCapEx.Capability.Copyrighttext.Split("|".ToCharArray());
							if (copys != null && copys.Length > 0 && copys[0].IsValid())
							{
								sb.Append(xmlWriter.OpenTag("Copyright"));
								foreach (string screenOrPrinter in new string[] { "Screen", "Printer" })
								{
									sb.Append(xmlWriter.OpenTag(screenOrPrinter));
									foreach (string copy in copys) sb.Append(xmlWriter.InlineTag("line", copy));
									sb.Append(xmlWriter.CloseTag());
								}
								sb.Append(xmlWriter.CloseTag());
							}
						}
						sb.Append(xmlWriter.OpenTag("ToolTipText"));
						sb.Append(xmlWriter.InlineTag("line", "Angaben zum Hintergrundbild:"));
						sb.Append(xmlWriter.InlineTag("line", "Typ: WMS"));

						sb.Append(xmlWriter.InlineTag("line", wmsCapEx.Capability.registryName));
						if (wmsCapEx.Capability.url != null)
						{
							// The tooltip shows the service URL without its query on one line and
							// the query part, if any, on the next.
							var urlParts = wmsCapEx.Capability.url.Split(new char[] { '?' });
							sb.Append(xmlWriter.InlineTag("line", urlParts[0]));
							if (urlParts.Length > 1) sb.Append(xmlWriter.InlineTag("line", urlParts[1]));
						}
						sb.Append(xmlWriter.CloseTag());
					}
					sb.Append(xmlWriter.CloseTag());

					return sb.ToString();
				}
				catch { }
				// Any exception while building the document yields null, and nothing is logged.
				return null;
			}
		}

		public void InvokeErrorCallback(string message)
		{
			this.InvokeErrorCallback(new string[] { message });
		}

		/// <summary>
		/// The callback receives the user data, the latest result document and the messages. The
		/// messages are logged as errors, joined with newlines, whether or not a callback is set.
		/// </summary>
		public void InvokeErrorCallback(string[] messages)
		{
			if (this.m_theCaller != null && this.m_gpsErrorCallbackName != null)
				this.m_theCaller.GetType().InvokeMember(this.m_gpsErrorCallbackName, BindingFlags.InvokeMethod, null, this.m_theCaller,
					new object[] { this.m_theCallersData, this.m_xmlDocument, messages });
			log.Error(Str.FromArrayList(messages, Environment.NewLine));
		}

		public string WmsBackgroundProviderGpsInitializeCall(int hwnd)
		{
			WmsBackgroundProviderDlgVerwaltung dlg = new WmsBackgroundProviderDlgVerwaltung();

			// The dialog opens with the current service preselected by its registry name.
			dlg.GpsCurrentWMSName = this.m_currentWMS?.Capability?.registryName;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				WmsBackgroundProviderCapability cap = dlg.GpsCurrentWMS;
				if (cap != null)
				{
					// A new extension is built from the dialog's capability; its layer list is the
					// root's direct children flagged as shown.
					WmsBackgroundProviderCapabilityExtension capEx = new WmsBackgroundProviderCapabilityExtension(cap);

					// alle show-Layer sammeln
					if (cap.rootLayer.childLayerList != null)
						foreach (WmsBackgroundProviderCapabilityLayer scl in cap.rootLayer.childLayerList)
							if (scl.showLayer)
								capEx.LayerList.Add(scl);

					this.m_currentWMS = capEx;

					// versuchen, CRS einzustellen

					if (m_currentWMS != null && m_currentWMS.LayerList != null)
					{
						// Counts the shown layers that can use the remembered coordinate system.
						// UTM names and LAEA-Europe count for every layer; any other name must
						// appear exactly, case included, in the layer's SRS list.
						int shownLayers = 0;
						int supportingLayers = 0;
						foreach (WmsBackgroundProviderCapabilityLayer layer in m_currentWMS.LayerList)
							if (layer.showLayer)
							{
								shownLayers++;
								if (m_crsName.StartsWith("UTM", StringComparison.InvariantCultureIgnoreCase)
									|| m_crsName == "LAEA-Europe")
									supportingLayers++;
								else 
									foreach (string srs in layer.srsArray) 
										if (srs == m_crsName)
											{
												supportingLayers++;
												break;
											}
							}

						// The name is applied only when every shown layer supports it. Otherwise
						// the new extension keeps no coordinate system name, and a later GetMap
						// request then carries no usable SRS.
						if (shownLayers == supportingLayers)
							this.m_currentWMS.SetCoordinateSystemName(m_crsName);
					}
				}
			}

			// The response is built the same way whether the dialog was confirmed or cancelled.
			return XmlDocuments.MakeResponse(); // no records
		}

		public string WmsBackgroundProviderReregisterWms(System.Windows.Forms.Form theOwner, string wmsUrl, string wmsName)
		{
			return this.WmsBackgroundProviderRegisterWms(theOwner, wmsUrl, wmsName, true);
		}

		/// <returns>Fehlermeldung, falls Registrierung nicht möglich; "" sonst</returns>
		public string WmsBackgroundProviderRegisterWms(System.Windows.Forms.Form theOwner, string wmsUrl, string wmsName)
		{
			return this.WmsBackgroundProviderRegisterWms(theOwner, wmsUrl, wmsName, false);
		}

		/// <summary>
		/// The fIgnoreExisting flag lets re-registration overwrite a service already stored under
		/// the same name.
		/// </summary>
		private string WmsBackgroundProviderRegisterWms(System.Windows.Forms.Form theOwner, string wmsUrl, string wmsName, bool fIgnoreExisting)
		{
			XmlDocument xmlCapabilityDocument = null;
			WmsBackgroundProviderCapability capabilities = null;
			string message;

			// zuerst versuchen, auf normalem welg Dokument zu laden
			while (true)
			{
				// At most two passes are made: a failing URL that has a query is retried once
				// without it, and a URL without '?' ends the loop on the next failure.
				try { xmlCapabilityDocument = Load(wmsUrl); }
				catch (Exception x)
				{
					string[] urlParts = wmsUrl.Split(new char[] { '?' });
					if (urlParts.Length > 1)
					{
						wmsUrl = urlParts[0];
						continue;
					}
					else return x.Message;
				}

				if (xmlCapabilityDocument == null) return "Capability zum WMS konnte nicht erfragt werden";

				capabilities = null;
				// Analyse shows the licence dialog, so on a retry the user can see it a second
				// time.
				message = Analyse(theOwner, xmlCapabilityDocument, wmsUrl, out capabilities);
				//kommt eine andere Fehlernachricht (nicht leerstring)?
				if (message is null || message.Equals(""))
					break;

				//die url wurde gekürzt mit einem "?": jetzt ohne? versuchen
				string[] shortUrlParts = wmsUrl.Split(new char[] { '?' });
				// Any non-empty message, including a cancelled licence dialog, causes one retry
				// without the query when the URL has one; otherwise the message is returned to the
				// caller.
				if (shortUrlParts.Length > 1)
					wmsUrl = shortUrlParts[0];
				else return message;
			}

			WmsBackgroundProviderRegistry regMgr = new WmsBackgroundProviderRegistry();
			// The name check comes only after the capabilities have been fetched and accepted.
			if (!fIgnoreExisting && regMgr.IsKnownWMS(wmsName)) return "Unter diesen Namen ist bereits ein WMS Dienst registriert.";

			// The capability stores the URL that actually worked, which may be the shortened one.
			regMgr.RegisterWms(capabilities, wmsName);

			return "";
		}

		private XmlDocument Load(string wmsUrl)
		{
			string s = wmsUrl.Trim();

			// A URL that already has query text after '?' is sent as given, so that query must
			// request the capabilities itself.
			int p = s.IndexOf('?');
			if (p == -1) s = s + "?" + s_capabilityRequestParams;
			else if (p == s.Length - 1) s += s_capabilityRequestParams;

			log.Info("WMS URL on OpenRead: " + s);
			
			// The reader detects the encoding from a byte order mark, if present, before the text
			// is parsed as one string.
			using (WebClient w = new WebClient())
			using (Stream strm = w.OpenRead(s))
			using (StreamReader sr = new StreamReader(strm, true))
			{
				XmlDocument theXmlDocument = new XmlDocument();
				// With no resolver, references in the document such as an external DOCTYPE are not
				// fetched while loading.
				theXmlDocument.XmlResolver = null;
				string s2 = sr.ReadToEnd();
				theXmlDocument.LoadXml(s2);

				return theXmlDocument;
			}
		}

		private string Analyse(System.Windows.Forms.Form theOwner, XmlDocument xmlCapabilityDocument, string wmsUrl, out WmsBackgroundProviderCapability WmsBackgroundProviderCapability)
		{
			// The out value is a fresh capability even when a message is returned; the caller
			// registers it only after an empty message.
			WmsBackgroundProviderCapability = new WmsBackgroundProviderCapability();

			if (wmsUrl == null || wmsUrl.Equals(""))
				return "Ungültige URL";

			// Only the WMT_MS_Capabilities root used by WMS 1.1.x is recognised.
			XmlNode xmlNode = xmlCapabilityDocument.SelectSingleNode("//WMT_MS_Capabilities");
			if (xmlNode == null) return "XmlNode WMT_MS_Capabilities konnte nicht erfragt werden.";

			XmlAttributeCollection xmlAttributeCollection = xmlNode.Attributes;
			// A root without a version attribute throws here, not returning a message.
			string text = xmlAttributeCollection.GetNamedItem("version").InnerText;

			if (text != null && (text.Equals("1.1.0") || text.Equals("1.1.1")))
			{
				WmsBackgroundProviderCapability.wmsVersion = text;
			}
			else return "Fehler, der WMS unterstüzt die Version 1.1.0 oder 1.1.1 nicht.";

			string prefix = "//WMT_MS_Capabilities/Service/";
			string theFees = null;
			string theAbstract = null;
			string theAccessConstraints = null;

			XmlNode theFeesNode = xmlCapabilityDocument.SelectSingleNode(prefix + "Fees");
			if (theFeesNode != null) theFees = theFeesNode.InnerText;

			theFeesNode = xmlCapabilityDocument.SelectSingleNode(prefix + "Abstract");
			if (theFeesNode != null && theFeesNode.InnerText != null) theAbstract = theFeesNode.InnerText;

			theFeesNode = xmlCapabilityDocument.SelectSingleNode(prefix + "AccessConstraints");
			if (theFeesNode != null && theFeesNode.InnerText != null) theAccessConstraints = theFeesNode.InnerText;

			// Fees, abstract and access constraints are each passed as null when the capabilities
			// omit them.
			WmsBackgroundProviderDlgAccept dlg = new WmsBackgroundProviderDlgAccept(theFees, theAbstract, theAccessConstraints);

			//der Benutzer akzeptiert die Lizenzbedingungen nicht?
			if (dlg.ShowDialog(theOwner) != DialogResult.OK)
				return "Der Benutzer hat die Aktion \"Akzeptiere Lizenzbedingungen\" abgebrochen";

			// The layer tree is parsed only after the user accepts the terms.
			WmsBackgroundProviderCapabilityLayer wmsRootLayer = AnalyseLayerTree(xmlCapabilityDocument);
			if (wmsRootLayer == null)
				return "Layertree konnte nicht erfolgreich analysiert werden";

			WmsBackgroundProviderCapability.rootLayer = wmsRootLayer;

			AnalyseImageMimeTypes(xmlCapabilityDocument, WmsBackgroundProviderCapability);

			AnalyseErrorTextFormats(xmlCapabilityDocument, WmsBackgroundProviderCapability);

			// The URL is set last, and only on success.
			WmsBackgroundProviderCapability.url = wmsUrl;

			return "";
		}

		private WmsBackgroundProviderCapabilityLayer AnalyseLayerTree(XmlDocument xmlCapabilityDocument)
		{
			// Only the first Layer directly under Capability is used as the root; its descendants
			// are parsed recursively.
			XmlNode rootLayer = xmlCapabilityDocument.SelectSingleNode("//WMT_MS_Capabilities/Capability/Layer");
			if (rootLayer == null)
				return null;

			string layerTitle;
			string layerName;
			WmsBackgroundProviderCapabilityBBox layerLatLonBBox = null;
			ArrayList layerBboxArray = null;
			WmsBackgroundProviderCapabilityScaleHint layerScaleHint = null;
			ArrayList layerSrsArray = null;
			this.AnalyseLayerNodeAttribute(rootLayer, out layerTitle, out layerName, out layerLatLonBBox, out layerBboxArray, out layerScaleHint, out layerSrsArray);

			WmsBackgroundProviderCapabilityLayer wmsRootLayer = new WmsBackgroundProviderCapabilityLayer();
			wmsRootLayer.title = layerTitle;
			wmsRootLayer.name = layerName;
			wmsRootLayer.latLonBbox = layerLatLonBBox;
			wmsRootLayer.bboxArray = layerBboxArray;
			wmsRootLayer.scaleHint = layerScaleHint;
			wmsRootLayer.srsArray = layerSrsArray;

			// Children inherit the root's boxes and SRS codes, so the root's values are set before
			// AnalyseChildLayer runs.
			this.AnalyseChildLayer(rootLayer, wmsRootLayer);

			return wmsRootLayer;
		}

		private void AnalyseLayerNodeAttribute(XmlNode layerNode, out string title, out string name, out WmsBackgroundProviderCapabilityBBox latLonBBox, out ArrayList bboxArray, out WmsBackgroundProviderCapabilityScaleHint scaleHint, out ArrayList layerNodeSrsArray)
		{
			// Every out value starts as null, so a null node returns nothing, while a node without
			// ScaleHint still gets the default range set below.
			title = name = null;
			latLonBBox = null;
			bboxArray = null;
			scaleHint = null;
			layerNodeSrsArray = null;

			if (layerNode == null)
				return;

			if (layerNode.SelectSingleNode("Title") != null)
			{
				title = layerNode.SelectSingleNode("Title").InnerText;
			}
			else title = null;

			if (layerNode.SelectSingleNode("Name") != null)
			{
				name = layerNode.SelectSingleNode("Name").InnerText;
			}
			else name = null;

			//--------------------------------
			if (layerNode.SelectSingleNode("LatLonBoundingBox") != null)
			{
				// A LatLonBoundingBox missing one of its four attributes throws here rather than
				// being skipped.
				XmlNode node = layerNode.SelectSingleNode("LatLonBoundingBox");
				XmlAttributeCollection att = node.Attributes;
				string minX = att.GetNamedItem("minx").InnerText;
				string minY = att.GetNamedItem("miny").InnerText;
				string maxX = att.GetNamedItem("maxx").InnerText;
				string maxY = att.GetNamedItem("maxy").InnerText;
				if (minX != null && minY != null && maxX != null && maxY != null)
				{
					latLonBBox = new WmsBackgroundProviderCapabilityBBox();
					latLonBBox.minx = minX;
					latLonBBox.miny = minY;
					latLonBBox.maxx = maxX;
					latLonBBox.maxy = maxY;
				}
				else
					latLonBBox = null;
			}
			else
				latLonBBox = null;

			// Each BoundingBox keeps its coordinates as text together with its SRS.
			XmlNodeList boundingBoxNodeList = layerNode.SelectNodes("BoundingBox");
			if (boundingBoxNodeList != null && boundingBoxNodeList.Count > 0)
			{
				log.InfoFormat("RootLayer: " + title + "-" + name);

				bboxArray = new ArrayList();

				foreach (XmlNode node in boundingBoxNodeList)
				{
					if (node == null)
						continue;
					XmlAttributeCollection att = node.Attributes;
					string minX = att.GetNamedItem("minx").InnerText;
					string minY = att.GetNamedItem("miny").InnerText;
					string maxX = att.GetNamedItem("maxx").InnerText;
					string maxY = att.GetNamedItem("maxy").InnerText;
					string epsg = att.GetNamedItem("SRS").InnerText;
					if (minX == null || minY == null || maxX == null || maxY == null || epsg == null)
						continue;
					WmsBackgroundProviderCapabilityBBox bBox = new WmsBackgroundProviderCapabilityBBox();
					bBox.minx = minX;
					bBox.miny = minY;
					bBox.maxx = maxX;
					bBox.maxy = maxY;
					bBox.epsg = epsg;
					log.InfoFormat("{0}: {1:F0},{2:F0},{3:F0},{4:F0}", bBox.epsg, bBox.minx, bBox.maxy, bBox.maxx, bBox.miny);
					bboxArray.Add(bBox);
				}
			}
			else
				bboxArray = null;

			//---------------------------
			if (layerNode.SelectSingleNode("ScaleHint") != null)
			{
				XmlNode node = layerNode.SelectSingleNode("ScaleHint");
				XmlAttributeCollection att = node.Attributes;
				string minScale = att.GetNamedItem("min").InnerText;
				string maxScale = att.GetNamedItem("max").InnerText;
				if (minScale != null && maxScale != null)
				{
					scaleHint = new WmsBackgroundProviderCapabilityScaleHint();
					scaleHint.minScale = minScale;
					scaleHint.maxScale = maxScale;
				}
				else
					scaleHint = null;
			}
			else
			{
				// A layer without ScaleHint receives the range 0.0 to 100000.0, which
				// SearchRequestedWMSandLayer compares with the request's ground size per pixel.
				scaleHint = new WmsBackgroundProviderCapabilityScaleHint();
				scaleHint.minScale = "0.0";
				scaleHint.maxScale = "100000.0";
			}

			XmlNodeList srsNodeList = layerNode.SelectNodes("SRS");
			if (srsNodeList != null && srsNodeList.Count > 0)
			{
				log.InfoFormat("RootLayer: " + title + "-" + name);
				layerNodeSrsArray = new ArrayList();
				foreach (XmlNode node in srsNodeList)
				{
					if (node == null)
						continue;

					string att = node.InnerText;
					// The SRS text is split at single spaces, so "EPSG:4326 EPSG:31467" gives two
					// entries; duplicates are kept at this step.
					string[] atts = att.Split(new char[] { ' ' });
					foreach (string elem in atts)
					{
						layerNodeSrsArray.Add(elem);
					}
				}
			}
			else
				layerNodeSrsArray = null;
		}

		/// <summary>
		/// Walks the tree depth first; each child is added to its parent's list before its own
		/// children are parsed.
		/// </summary>
		private void AnalyseChildLayer(XmlNode layerNode, WmsBackgroundProviderCapabilityLayer parentLayer)
		{
			XmlNodeList childLayerNodeList = layerNode.SelectNodes("Layer");
			if (childLayerNodeList == null || childLayerNodeList.Count == 0)
				return;
			foreach (XmlNode node in childLayerNodeList)
			{
				if (node == null)
					continue;

				string title;
				string name;
				WmsBackgroundProviderCapabilityBBox latLonBBox = null;
				ArrayList bboxArray = null;
				WmsBackgroundProviderCapabilityScaleHint scaleHint = null;
				ArrayList layerNodeSrsArray = null;
				AnalyseLayerNodeAttribute(node, out title, out name, out latLonBBox, out bboxArray, out scaleHint, out layerNodeSrsArray);

				WmsBackgroundProviderCapabilityLayer childLayer = new WmsBackgroundProviderCapabilityLayer();
				childLayer.title = title;
				childLayer.name = name;
				if (latLonBBox != null)
				{
					childLayer.latLonBbox = latLonBBox;
				}
				else
				{
					// A child without its own LatLonBoundingBox shares its parent's box object.
					childLayer.latLonBbox = parentLayer.latLonBbox;
				}

				childLayer.bboxArray = bboxArray;

				// The child keeps its own boxes and gains the parent's boxes for SRS codes it
				// lacks, compared ignoring case. Example: parent [EPSG:4326, EPSG:31467] and child
				// [epsg:4326] give the child [epsg:4326, EPSG:31467].
				if (parentLayer.bboxArray != null)
				{
					foreach (WmsBackgroundProviderCapabilityBBox parentBbox in parentLayer.bboxArray)
					{
						if (childLayer.bboxArray == null)
							childLayer.bboxArray = new ArrayList();
						bool found = false;
						foreach (WmsBackgroundProviderCapabilityBBox bbox in childLayer.bboxArray)
						{
							if (bbox.epsg.Equals(parentBbox.epsg, StringComparison.CurrentCultureIgnoreCase))
							{
								found = true;
								break;
							}
						}
						if (!found)
							childLayer.bboxArray.Add(parentBbox);
					}
				}

				// AnalyseLayerNodeAttribute supplies the default range when ScaleHint is missing,
				// so a child takes that default rather than its parent's range.
				if (scaleHint != null)
					childLayer.scaleHint = scaleHint;

				if (parentLayer.childLayerList == null)
					parentLayer.childLayerList = new ArrayList();
				parentLayer.childLayerList.Add(childLayer);
				// The child starts with a copy of its parent's SRS list, so the codes added below
				// stay its own and do not reach the parent or its siblings.
				childLayer.srsArray = parentLayer.srsArray == null ? null : new ArrayList(parentLayer.srsArray);

				// The child's own codes are appended after the inherited ones, skipping any that
				// are already present with the same exact spelling.
				if (layerNodeSrsArray != null)
				{
					foreach (string s in layerNodeSrsArray)
					{
						if (childLayer.srsArray == null) childLayer.srsArray = new ArrayList();
						if (!childLayer.srsArray.Contains(s)) childLayer.srsArray.Add(s);
					}
				}

				// Recursing with the finished child passes its merged boxes and SRS list on to the
				// grandchildren.
				this.AnalyseChildLayer(node, childLayer);
			}
		}

		private void AnalyseImageMimeTypes(XmlDocument xmlCapabilityDocument, WmsBackgroundProviderCapability WmsBackgroundProviderCapability)
		{
			XmlNodeList formatNodeList = xmlCapabilityDocument.SelectNodes("//WMT_MS_Capabilities/Capability/Request/GetMap/Format");
			if (formatNodeList == null || formatNodeList.Count == 0)
			{
				WmsBackgroundProviderCapability.imageMimeTypeArr = null;
			}
			else
			{
				// The GetMap formats are kept in document order; no Format element gives null
				// rather than an empty array.
				string[] imageMimeTypeArr = new string[formatNodeList.Count];
				for (int x = 0; x < formatNodeList.Count; x++)
				{
					XmlNode formatNode = formatNodeList.Item(x);
					imageMimeTypeArr[x] = formatNode.InnerText;
				}
				WmsBackgroundProviderCapability.imageMimeTypeArr = imageMimeTypeArr;
			}
		}

		private void AnalyseErrorTextFormats(XmlDocument xmlCapabilityDocument, WmsBackgroundProviderCapability WmsBackgroundProviderCapability)
		{
			XmlNodeList formatNodeList = xmlCapabilityDocument.SelectNodes("//WMT_MS_Capabilities/Capability/Exception/Format");
			if (formatNodeList == null || formatNodeList.Count == 0)
			{
				WmsBackgroundProviderCapability.errorTextFormatArr = null;
			}
			else
			{
				// The exception formats are collected the same way as the image formats.
				string[] errorTextFormatArr = new string[formatNodeList.Count];
				for (int x = 0; x < formatNodeList.Count; x++)
				{
					XmlNode formatNode = formatNodeList.Item(x);
					errorTextFormatArr[x] = formatNode.InnerText;
				}
				WmsBackgroundProviderCapability.errorTextFormatArr = errorTextFormatArr;
			}
		}

		/// <summary>
		/// Unregisters a registered WMS.
		/// </summary>
		/// <param name="wmsName">the name under which the WMS was registered</param>
		/// <returns>true ... if a WMS was registered under this name; false ... if there was no WMS under this name</returns>
		public bool WmsBackgroundProviderUnregisterWms(string wmsName)
		{
			// The result is whatever the registry reports for this name.
			WmsBackgroundProviderRegistry regMgr = new WmsBackgroundProviderRegistry();
			return regMgr.UnregisterWms(wmsName);
		}

		public ReturnCode WmsBackgroundProviderGetMapCall(string xmlDocument, int hwnd, int canvasWidth, int canvasHeight,
				double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			try
			{
				//map background selected?
				WmsBackgroundProviderCapabilityExtension wmsCapEx = this.m_currentWMS;
				// A selected service is used without checking whether it covers the requested area
				// or scale.
				if (wmsCapEx != null)
				{
					return this.ComputeWmsMapImage(wmsCapEx, canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
				}

				//map background NOT selected?
				//compute best matching WMS layers registered!!
				DevelopersAid["NotInitialized"] = new object[] { canvasWidth, canvasHeight, "Es wurde kein gültiger WMS angegeben" };

				// The NotInitialized entry recorded just above is what GetMapResponse reads to
				// draw an error image when a request fails. Nothing here removes it, so later
				// failures also draw that image at the canvas size recorded here.
				WmsBackgroundProviderCapability[] capabilityArray = new WmsBackgroundProviderRegistry().GetAllWmsBackgroundProviderCapabilities();

				log.Debug("WmsBackgroundProviderServices " + capabilityArray.Length.ToString() + " Capabilities geladen");

				foreach (WmsBackgroundProviderCapability cap in capabilityArray)
					log.Debug("WmsBackgroundProviderServices " + cap.registryName + " (url: " + cap.url + " )");

				List<WmsBackgroundProviderCapabilityExtension> wmsCapExts = this.SearchRequestedWMSandLayer(capabilityArray,
						canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);

				// Results keep registry order, so the first matching registered service is taken,
				// and this choice is used by all later calls.
				if (wmsCapExts.Count > 0)
				{
					log.Info("WmsBackgroundProviderServices " + wmsCapExts[0].Capability.registryName + " ausgewählt");
					// The automatically found service is kept for later calls, in the host's coordinate system.
					this.m_currentWMS = wmsCapExts[0];
					this.m_currentWMS.SetCoordinateSystemName(this.m_crsName);
					return this.ComputeWmsMapImage(wmsCapExts[0], canvasWidth, canvasHeight, utmNorth, utmWest, utmSouth, utmEast);
				}
				string msg = MethodBase.GetCurrentMethod().Name + ": SearchRequestedWMSandLayer returns no results!";
				log.Error(msg);
				return ReturnCode.Error(msg);
			}
			catch (Exception e)
			{
				log.Error(MethodBase.GetCurrentMethod().Name, e);
				return ReturnCode.Error(e.Message);
			}
		}

		/// <summary>
		/// Draws the text in red, centred on a white canvas of the requested size, and hands the
		/// bitmap to the image callback, which then owns it.
		/// </summary>
		private void GetMapErrorImageCall(int canvasWidth, int canvasHeight, string text)
		{
			Bitmap image = new Bitmap(canvasWidth, canvasHeight, PixelFormat.Format32bppArgb);

			Graphics gphx = Graphics.FromImage(image);

			gphx.FillRectangle(System.Drawing.Brushes.White, 0, 0, canvasWidth, canvasHeight);
			Font font = new Font(FontFamily.GenericSansSerif, 15);
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			gphx.DrawString(text, font, Brushes.Red, canvasWidth / 2, canvasHeight / 2, format);
			format.Dispose();
			font.Dispose();
			gphx.Dispose();

			// Without a caller and an image callback name, the error image is created but not
			// delivered.
			if (image != null && this.m_theCaller != null && this.m_gpsImageCallbackName != null)
				this.m_theCaller.GetType().InvokeMember(this.m_gpsImageCallbackName, BindingFlags.InvokeMethod, null, this.m_theCaller,
					new object[] { image, this.m_theCallersData, this.m_xmlDocument });
		}

		/// <summary>
		/// Liefert die Zonenkennziffer (1...60).
		/// </summary>
		private int GetZonenkennziffer(double utmWest, double utmEast)
		{
			// Liegt der Kartenausschnitt komplett in einer UTM-Zone?
			int z1 = (int)utmWest / 1000000;
			int z2 = (int)utmEast / 1000000;
			// The zone is read from the millions of the easting: West 32450000 and East 32470000
			// both give 32.
			if (z1 == z2) return z1;

			// nimm den Mittelpunkt des Kartenausschnitts ...
			double middle = (utmWest + utmEast) / 2;
			// ... und berechne die Zone dazu.
			z1 = (int)middle / 1000000;

			// An extent crossing a zone border uses its midpoint: 32990000 and 33010000 give 32
			// and 33, and the midpoint 33000000 gives 33.
			return z1;
		}

		/// <summary>
		/// Computes the map image to be displayed and invokes the call back.
		/// </summary>
		private ReturnCode ComputeWmsMapImage(WmsBackgroundProviderCapabilityExtension wmsCapEx, 
			                                  int canvasWidth, int canvasHeight, 
											  double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			// North and south go into the BBOX unchanged, written with one decimal and a decimal
			// point in any culture.
			string strUpperLat = String.Format(CultureInfo.InvariantCulture, "{0:F1}", utmNorth);
			string strLowerLat = String.Format(CultureInfo.InvariantCulture, "{0:F1}", utmSouth);
			string c = wmsCapEx.m_crsName;
			if (c != null && c.StartsWith("UTM", StringComparison.InvariantCultureIgnoreCase))
			{
				// "UTM32" names zone 32 directly; a suffix that is not a number throws, and the
				// exception reaches the catch in WmsBackgroundProviderGetMapCall.
				int theZone = (c.Length > 3) ? Convert.ToInt32(c.Substring(3)) : this.GetZonenkennziffer(utmWest, utmEast);
				// Removing the zone prefix turns 32450000 into the plain easting 450000 used in
				// the BBOX.
				utmWest -= theZone * 1000000;
				utmEast -= theZone * 1000000;

				// noch kein gültiges Target
				string theTargetPrefix = "epsg:258";
				// Idee: teste, ob der Layer mit der Istzone geht... 
				// gehen alle mit der Istzone, verwende die'
				int nLayer = 0;
				int n1 = 0;
				int n2 = 0;
				// Each shown layer's SRS list is checked, ignoring case, for the zone's code under
				// either prefix, and the matches for each prefix are counted.
				string theTargetFull1 = "epsg:258" + theZone;
				string theTargetFull2 = "epsg:326" + theZone;
				foreach (WmsBackgroundProviderCapabilityLayer layer in wmsCapEx.LayerList)
					if (layer.showLayer)
						{
							nLayer++;
							foreach (string srs in layer.srsArray)
								if (String.Compare(srs, theTargetFull1, true) == 0) n1++;
								else if (String.Compare(srs, theTargetFull2, true) == 0) n2++;
						}
				// The first prefix is kept unless the layers do not all list it and all of them
				// list the second. Example: with two layers both listing epsg:32632 and only one
				// listing epsg:25832, the counts are 1 and 2, so epsg:32632 is requested.
				if ((n1 != nLayer) && (n2 == nLayer)) theTargetPrefix = "epsg:326";

				c = theTargetPrefix + theZone;
			}
			else if (c == "LAEA-Europe") c = "epsg:3035";

			// The eastings are formatted only after the zone offset has been removed.
			string strWestLon = String.Format(CultureInfo.InvariantCulture, "{0:F1}", utmWest);
			string strEastLon = String.Format(CultureInfo.InvariantCulture, "{0:F1}", utmEast);

			string imageMimeType = null;

			StringBuilder sb = new StringBuilder();
			List<WmsBackgroundProviderCapabilityLayer> wmsBackgroundProviderCapabilityLayerArrayList = wmsCapEx.LayerList;
			// Shown layer names are joined with commas in list order. The image type follows the
			// last shown layer until one of them has image/jpeg, which then sticks: png, jpeg, gif
			// gives jpeg, while png, gif gives gif.
			foreach (WmsBackgroundProviderCapabilityLayer wmsBackgroundProviderCapabilityLayer in wmsBackgroundProviderCapabilityLayerArrayList)
				if (wmsBackgroundProviderCapabilityLayer.showLayer)
			{
				if (sb.Length == 0) sb.Append(wmsBackgroundProviderCapabilityLayer.name);
				else sb.Append("," + wmsBackgroundProviderCapabilityLayer.name);

				if (imageMimeType != "image/jpeg")
					imageMimeType = wmsBackgroundProviderCapabilityLayer.ImageType;
			}

			// The root layer's type is used only when no shown layer supplied one.
			if (imageMimeType == null) imageMimeType = wmsCapEx.Capability.rootLayer.ImageType;

			StringBuilder urlSb = new StringBuilder();
			// Any query in the registered URL is dropped, and the GetMap parameters replace it.
			urlSb.Append(wmsCapEx.Capability.url.Split(new char[] { '?' })[0].Trim());
			urlSb.Append("?VERSION=1.1.1&");
			urlSb.Append("REQUEST=GetMap&");
			urlSb.Append("SERVICE=WMS&");
			urlSb.Append("FORMAT=" + HttpUtility.UrlPathEncode(imageMimeType) + "&");
			urlSb.Append("SRS=" + HttpUtility.UrlPathEncode(c) + "&");
			urlSb.Append("LAYERS=" + HttpUtility.UrlPathEncode(sb.ToString()) + "&");
			urlSb.Append("STYLES=&");
			// WMS 1.1.1 expects the box as minx,miny,maxx,maxy, here west,south,east,north in the
			// units of the chosen SRS.
			urlSb.Append("BBOX=" + strWestLon + "," + strLowerLat + "," + strEastLon + "," + strUpperLat + "&");
			urlSb.Append("WIDTH=" + canvasWidth.ToString() + "&");
			urlSb.Append("HEIGHT=" + canvasHeight.ToString() + "&");
			urlSb.Append("TRANSPARENT=TRUE&");
			urlSb.Append("BGCOLOR=0xFFFFFF");

			WebClient webClient = new WebClient();

			string requestUrl = urlSb.ToString();
			log.Debug(requestUrl);

			string cBefore = "";
			cBefore += ">>> Before httpWebRequest: ";
			cBefore += DateTime.Now.ToString();
			log.Debug(cBefore);
			try
			{
				// The result document is rebuilt for every request, in a local that is stored whole,
				// and handed to the image callback; a request still running when the next one
				// starts receives the newer document.
				string xmlDocument = null;
				XmlStringWriter w = new XmlStringWriter("ISO-8859-1");
				xmlDocument += w.InitialString;
				xmlDocument += w.OpenTag("CaltaZoBackgroundProvider");
				xmlDocument += w.InlineTag("Result", 0);

				if (wmsCapEx.Capability.Copyrighttext != null)
				{
					// ersetze Copyright-Jahr und Monat
					string theYear = DateTime.Today.Year.ToString();
					// The month name follows the current culture of the thread that builds the
					// document.
					string theMonth = DateTime.Today.ToString("MMMM");
					var copys = wmsCapEx.Capability.Copyrighttext
							.Replace("$$YEAR$$", theYear).Replace("$$MONTH$$", theMonth)
							.Split("|".ToCharArray());
					xmlDocument += w.OpenTag("Copyright");
					if (copys != null && copys.Length > 0 && copys[0].IsValid())
					{
						xmlDocument += w.OpenTag("Screen");
						foreach (string copy in copys) xmlDocument += w.InlineTag("line", copy);
						xmlDocument += w.CloseTag();
					}
					copys = wmsCapEx.Capability.CopyrightDruck?.Replace("$$YEAR$$", theYear).Replace("$$MONTH$$", theMonth)
							.Split("|".ToCharArray());
					if (copys != null && copys.Length > 0 && copys[0].IsValid())
					{
						xmlDocument += w.OpenTag("Printer");
						foreach (string copy in copys) xmlDocument += w.InlineTag("line", copy);
						xmlDocument += w.CloseTag();
					}
					xmlDocument += w.CloseTag();
				}

				xmlDocument += w.CloseTag();
				m_xmlDocument = xmlDocument;
			}
			catch (Exception x)
			{
				log.Error(x);
				return new ReturnCode(x);
			}

			//subscribe a request for map image
			//http://msdn.microsoft.com/en-us/library/36s1w23s(VS.80).aspx

			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
			// The document is stored before the request is sent, so it is ready when the response
			// callback reads m_xmlDocument.
			if (httpWebRequest == null) return ReturnCode.Error("httpWebRequest is null");

			try
			{
				// The response is handled on a thread-pool thread in GetMapResponse, so the image
				// callback does not run on the caller's thread.
				httpWebRequest.BeginGetResponse(new AsyncCallback(GetMapResponse), httpWebRequest);
			}
			catch (Exception x)
			{
				return new ReturnCode(x);
			}
			return ReturnCode.OK;
		}

		private void GetMapResponse(IAsyncResult asyncResult)
		{
			string methodName = MethodBase.GetCurrentMethod().Name;
			log.Debug(">>> Enter " + methodName);
			// A request that fails to complete raises no callback at all.
			if (asyncResult.IsCompleted)
			{
				HttpWebRequest httpWebRequest = asyncResult.AsyncState as HttpWebRequest;
				try
				{
					// The response is closed however it ends. A ContentLength of -1 means the length
					// is unknown and is still read; a zero-length response delivers nothing and
					// reports no error.
					using (WebResponse rsp = httpWebRequest.EndGetResponse(asyncResult))
						if ((rsp != null) && ((rsp.ContentLength > 0) || (rsp.ContentLength == -1)))
						{
							// An HTTP error status or network failure makes EndGetResponse throw,
							// which leads to the error callback in the catch below.
							Stream stream = rsp.GetResponseStream();

							if (stream != null)
							{
								Image image = new Bitmap(stream);
								// The callback receives the image, the user data and the result
								// document that was current when the response arrived.
								if (image != null && this.m_theCaller != null && this.m_gpsImageCallbackName != null)
									this.m_theCaller.GetType().InvokeMember(this.m_gpsImageCallbackName, BindingFlags.InvokeMethod, null, this.m_theCaller,
										new object[] { image, this.m_theCallersData, this.m_xmlDocument });

								stream.Close();

								log.DebugFormat(">>> Leave {0}: Image of {1} bytes delivered.", methodName, rsp.ContentLength);

								return;
							}
						}
				}
				catch (Exception e)
				{
					// The error callback is invoked first; the drawn error image follows only if
					// an automatic search has recorded a canvas size.
					log.Error(MethodBase.GetCurrentMethod().Name, e);
					this.InvokeErrorCallback(e.Message);
					object[] data = DevelopersAid["NotInitialized"] as Object[];
					if (data != null)
						this.GetMapErrorImageCall((int)data[0], (int)data[1], data[2] as string);
				}
			}
		}

		private List<WmsBackgroundProviderCapabilityExtension> SearchRequestedWMSandLayer(WmsBackgroundProviderCapability[] capabilityArray,
				int canvasWidth, int canvasHeight, double utmNorth, double utmWest, double utmSouth, double utmEast)
		{
			// A service is returned when at least one of its shown, named layers overlaps the
			// request and fits its scale range; its layer list is the surviving layers.
			List<WmsBackgroundProviderCapabilityExtension> resultsWmsCapExts = new List<WmsBackgroundProviderCapabilityExtension>();

			// The request corners are converted so they can be compared with the layers'
			// LatLonBoundingBox values, which hold longitudes and latitudes.
			UTM utm = new UTM("WGS 84");
			//from UTM to WGS84 (for compare)
			double lowerLeftLat;
			double lowerLeftLon;
			((Projection)utm).Transform(utmWest, utmSouth, out lowerLeftLon, out lowerLeftLat);
			//from UTM to WGS84 (for compare)
			double upperRightLat;
			double upperRightLon;
			((Projection)utm).Transform(utmEast, utmNorth, out upperRightLon, out upperRightLat);

			log.Debug("WmsBackgroundProviderServices findBestMatchWMS - Request BBOX (EPSG:4326) lu:" + lowerLeftLon.ToString()
				+ " " + lowerLeftLat.ToString() + " ro:" + upperRightLon.ToString() + " " + upperRightLat.ToString());

			//compute map scale of request
			double requestWidth = utmEast - utmWest;
			double requestHeight = utmNorth - utmSouth;

			// The zone is stored on every candidate extension.
			int theZone = this.GetZonenkennziffer(utmWest, utmEast);

			//_CanvasPixelWidth,_CanvasPixelHight
			double formWidth = requestWidth / canvasWidth;
			double formHeight = requestHeight / canvasHeight;

			//hypothenuse
			double formWidthAndHeight = Math.Pow(Math.Pow(formWidth, 2) + Math.Pow(formHeight, 2), 0.5);

			// The measure is the diagonal ground size of one pixel: 1500 m over 750 px across and
			// down gives 2 each way, so sqrt(2² + 2²) ≈ 2.83.
			log.Debug("WmsBackgroundProviderServices findBestMatchWMS - requestScaleHint: " + formWidthAndHeight.ToString());

			foreach (WmsBackgroundProviderCapability wmsCap in capabilityArray)
			{
				// Each registered capability is tested on its own, with a new extension.
				WmsBackgroundProviderCapabilityExtension wmsCapEx = new WmsBackgroundProviderCapabilityExtension(wmsCap);
				wmsCapEx.Zone = theZone;

				// Candidates are the root and all descendants that are flagged as shown and have a
				// non-empty name.
				List<WmsBackgroundProviderCapabilityLayer> wmsBackgroundProviderCapabilityLayerQuerySectionList = this.SearchQueryLayer(wmsCap);
				List<WmsBackgroundProviderCapabilityLayer> tList = new List<WmsBackgroundProviderCapabilityLayer>();

				//search intersection layer
				foreach (WmsBackgroundProviderCapabilityLayer layer in wmsBackgroundProviderCapabilityLayerQuerySectionList)
				{
					// The capabilities write numbers with a decimal point, read the same in every culture.
					double currLowerLeftLon = double.Parse(layer.latLonBbox.minx, CultureInfo.InvariantCulture);
					double currLowerLeftLat = double.Parse(layer.latLonBbox.miny, CultureInfo.InvariantCulture);
					double currUpperRightLon = double.Parse(layer.latLonBbox.maxx, CultureInfo.InvariantCulture);
					double currUpperRightLat = double.Parse(layer.latLonBbox.maxy, CultureInfo.InvariantCulture);

					// A layer whose box overlaps the request is skipped and stays in the list, while
					// layers added to tList are removed from it below.
					if (currLowerLeftLon <= upperRightLon && currUpperRightLon >= lowerLeftLon && currLowerLeftLat <= upperRightLat && currUpperRightLat >= lowerLeftLat)
					{
						continue;
					}
					else
					{
						tList.Add(layer);
						continue;
					}
				}
				// delete from wmsBackgroundProviderCapabilityLayerQuerySectionList
				foreach (WmsBackgroundProviderCapabilityLayer layer in tList)
					wmsBackgroundProviderCapabilityLayerQuerySectionList.Remove(layer);

				// Scale ranges are skipped only when the variable equals "JA" exactly, case
				// included.
				if (Environment.GetEnvironmentVariable("CALTAZO_WMS_IGNORE_SCALEHINTS") != "JA")
				{
					// Walking backwards keeps indices valid while layers are removed.
					for (int i = wmsBackgroundProviderCapabilityLayerQuerySectionList.Count - 1; i >= 0; i--)
					{
						WmsBackgroundProviderCapabilityLayer layer = wmsBackgroundProviderCapabilityLayerQuerySectionList[i];
						if (formWidthAndHeight < Convert.ToDouble(layer.scaleHint.minScale, CultureInfo.InvariantCulture)
								|| formWidthAndHeight > Convert.ToDouble(layer.scaleHint.maxScale, CultureInfo.InvariantCulture))
							wmsBackgroundProviderCapabilityLayerQuerySectionList.Remove(layer);
					}
				}

				// A service with no surviving layers is left out of the results.
				if (wmsBackgroundProviderCapabilityLayerQuerySectionList.Count > 0)
				{
					wmsCapEx.LayerList = wmsBackgroundProviderCapabilityLayerQuerySectionList;
					resultsWmsCapExts.Add(wmsCapEx);//zonenkennziffer einkalkulieren
				}
			}

			return resultsWmsCapExts;
		}

		private List<WmsBackgroundProviderCapabilityLayer> SearchQueryLayer(WmsBackgroundProviderCapability wmsCap)
		{
			List<WmsBackgroundProviderCapabilityLayer> wmsBackgroundProviderCapabilityLayerArrayList = new List<WmsBackgroundProviderCapabilityLayer>();
			// The root counts as a candidate only when it is shown and named; its children are
			// then added depth first, each parent before its own children.
			if (wmsCap.rootLayer.showLayer && wmsCap.rootLayer.name != null && !wmsCap.rootLayer.name.Equals(""))
			{
				wmsBackgroundProviderCapabilityLayerArrayList.Add(wmsCap.rootLayer);
			}
			// Capabilities are read back from the registry's files, which gives a root layer without
			// child layers an empty child list.
			for (int j = 0; j < wmsCap.rootLayer.childLayerList.Count; j++)
			{
				SearchQueryTraversLayerTree((WmsBackgroundProviderCapabilityLayer)wmsCap.rootLayer.childLayerList[j], wmsBackgroundProviderCapabilityLayerArrayList);
			}
			return wmsBackgroundProviderCapabilityLayerArrayList;
		}

		private void SearchQueryTraversLayerTree(WmsBackgroundProviderCapabilityLayer layer, List<WmsBackgroundProviderCapabilityLayer> wmsBackgroundProviderCapabilityLayerArrayList)
		{
			// A layer that is hidden or unnamed is left out, but its children are still visited.
			if (layer.showLayer && layer.name != null && !layer.name.Equals(""))
			{
				wmsBackgroundProviderCapabilityLayerArrayList.Add(layer);
			}
			if (layer.childLayerList == null || layer.childLayerList.Count == 0)
				return;
			for (int j = 0; j < layer.childLayerList.Count; j++)
			{
				SearchQueryTraversLayerTree((WmsBackgroundProviderCapabilityLayer)layer.childLayerList[j], wmsBackgroundProviderCapabilityLayerArrayList);
			}
		}

	}
}
