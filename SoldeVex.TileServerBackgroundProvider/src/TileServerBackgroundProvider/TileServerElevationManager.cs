/*
 * Drives two separate instances of an external elevation component, one for hillshading and one
 * for contour lines. Both are started by the name "TalnoVio" and every call to them goes through
 * reflection on interface types looked up by name. The constructor only starts the instances.
 * Connect must then succeed before any retrieval returns a bitmap, because the IsAvailable flags
 * start false and only Connect sets them. When a component is missing, not connected or lacks a
 * method, the retrieval methods return null.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Reflection;

namespace SoldeVex.TileServerBackgroundProvider
{
	using AppHelper = SoldeVex.Utilities.AppHelper;
	using Str = SoldeVex.Utilities.Str;

	public class TileServerElevationManager
	{
		#region Constructors

		public TileServerElevationManager()
		{
			AppHelper appHelper = new AppHelper();
			// When AppHelper is not valid, both objects stay null, so Connect does nothing and
			// both retrieval methods return null.
			if (appHelper.IsValid)
			{
				try
				{
					m_hillshading.DigitalElevationObject = appHelper.StartApplication("TalnoVio");
					if (m_hillshading.DigitalElevationObject != null)
					{
						m_hillshading.DigitalElevationInterfaceType = m_hillshading.DigitalElevationObject.GetType().GetInterface("ITalnoVio");

						// A second, separate instance is started for contour lines, and only once
						// the hillshading instance exists; its interface type is looked up as
						// ITalnoVio2.
						if ((m_contourLines.DigitalElevationObject = appHelper.StartApplication("TalnoVio")) != null)
							m_contourLines.DigitalElevationInterfaceType = m_contourLines.DigitalElevationObject.GetType().GetInterface("ITalnoVio2");
					}
				}
				catch (Exception ex)
				{
					// Fields assigned before the exception keep their values, so hillshading may
					// be usable while contour lines are not.
					log.Warn(ex);
				}
			}
		}

		#endregion

		#region Members

		/// <summary>
		/// Stays null unless Connect finds CALTAZO_SRTM_CACHE, and without it neither instance is
		/// connected.
		/// </summary>
		private string m_cacheDirectory = null;

		private DigitalElevation m_hillshading = new DigitalElevation();

		private DigitalElevation m_contourLines = new DigitalElevation();

		/// <summary>
		/// Public and filled only by the CALTAZO_DEBUG path in RetrieveContourLinesBitmap.
		/// </summary>
		public Hashtable DevelopersAid = new Hashtable();

		#endregion

		#region Class Member Functions

		/// <summary>
		/// Does nothing unless the hillshading interface type was found and CALTAZO_SRTM_CACHE is
		/// set. Any exception is logged, and flags already set keep their values.
		/// </summary>
		public void Connect()
		{
			try
			{
				if (m_hillshading.DigitalElevationInterfaceType != null)
				{
					m_cacheDirectory = Environment.GetEnvironmentVariable("CALTAZO_SRTM_CACHE");
					if (m_cacheDirectory != null)
					{
						// HILLSHADING
						MethodInfo methodInfo = m_hillshading.DigitalElevationInterfaceType.GetMethod("Connect");
						if (methodInfo != null)
						{
							// Passes 2 and a settings string, for example cache directory C:\srtm
							// gives "V3;C:\srtm", and takes the boxed bool result as availability.
							m_hillshading.IsAvailable = (bool)methodInfo.Invoke(m_hillshading.DigitalElevationObject, new Object[] { 2, "V3;" + m_cacheDirectory });
						}

						// CONTOURS
						methodInfo = m_hillshading.DigitalElevationInterfaceType.GetMethod("Connect");
						if (methodInfo != null)
						{
							// Tries "V3;C:\srtm;precise" first and retries with the plain
							// "V3;C:\srtm" only if that returns false.
							m_contourLines.IsAvailable = (bool)methodInfo.Invoke(m_contourLines.DigitalElevationObject, new Object[] { 2, "V3;" + m_cacheDirectory + ";precise" });
							if (!m_contourLines.IsAvailable)
								m_contourLines.IsAvailable = (bool)methodInfo.Invoke(m_contourLines.DigitalElevationObject, new Object[] { 2, "V3;" + m_cacheDirectory });
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
		}

		/// <summary>
		/// Acts on the hillshading instance only and has no catch, so an exception from the invoked
		/// method reaches the caller.
		/// </summary>
		public void ResetCache()
		{
			if (IsAvailable)
			{
				MethodInfo methodInfo = m_hillshading.DigitalElevationInterfaceType.GetMethod("ResetCache");
				if (methodInfo != null)
					methodInfo.Invoke(m_hillshading.DigitalElevationObject, new Object[] { });
			}
		}

		/// <summary>
		/// Reflects hillshading alone; the contour-line methods check the contour-line instance's
		/// own.
		/// </summary>
		public bool IsAvailable
		{
			get { return m_hillshading.IsAvailable; }
		}

		#endregion

		#region RetrieveHillshadedBitmap

		/// <summary>
		/// Passes zoom, tileX and tileY to the component and casts its result to Bitmap; null when
		/// hillshading is unavailable or the method is not found.
		/// </summary>
		public Bitmap RetrieveHillshadedBitmap(int zoom, int tileX, int tileY)
		{
			if (IsAvailable)
			{
				MethodInfo methodInfo = m_hillshading.DigitalElevationInterfaceType.GetMethod("RetrieveHillshadedBitmap");
				if (methodInfo != null)
					return (Bitmap)methodInfo.Invoke(m_hillshading.DigitalElevationObject, new Object[] { zoom, tileX, tileY });
			}
			return null;
		}

		#endregion

		#region RetrieveContourLinesBitmap

		public Bitmap RetrieveContourLinesBitmap(int zoom, int tileX, int tileY, int iSmooth = 1)
		{
			// The contour instance's own flag is checked here, so contour lines can work or fail
			// independently of IsAvailable.
			if (m_contourLines.IsAvailable && m_contourLines.DigitalElevationInterfaceType != null)
			{
				MethodInfo methodInfo = m_contourLines.DigitalElevationInterfaceType.GetMethod("RetrieveContourLinesBitmap");
				if (methodInfo != null)
				{
					// iSmooth defaults to 1 and is passed as the fourth argument.
					Bitmap b = (Bitmap)methodInfo.Invoke(m_contourLines.DigitalElevationObject, new Object[] { zoom, tileX, tileY, iSmooth });
					// Only when CALTAZO_DEBUG is exactly "JA", the component's per-tile debug
					// entry is copied into DevelopersAid under "Kacheln", keyed by the tile name.
					if (Environment.GetEnvironmentVariable("CALTAZO_DEBUG") == "JA")
					{
						// Debug => DevelopersAid => Kacheln => Level11 => 11-1541-1022
						Type T = m_contourLines.DigitalElevationObject.GetType();
						// Reads the component's public instance field DevelopersAid by reflection.
						FieldInfo fi = T.GetField("DevelopersAid", BindingFlags.Instance | BindingFlags.Public);
						Hashtable ht = fi.GetValue(m_contourLines.DigitalElevationObject) as Hashtable;
						Hashtable kachelnLevel1 = ht["Kacheln"] as Hashtable;
						if (kachelnLevel1 != null)
						{
							string name = Str.Tilename(zoom, tileX, tileY, -1);
							Hashtable hs = DevelopersAid["Kacheln"] as Hashtable;
							if (hs == null)
								DevelopersAid["Kacheln"] = hs = new Hashtable();
							// A repeated tile name overwrites its earlier entry, and stores null
							// when the component has no entry for that name.
							hs[name] = kachelnLevel1[name];
						}
					}
					return b;
				}
			}
			return null;
		}

		#endregion

		#region DigitalElevation

		/// <summary>
		/// Holds one component instance, its looked-up interface type and whether Connect
		/// succeeded.
		/// </summary>
		private class DigitalElevation
		{
			public Object DigitalElevationObject = null;
			public Type DigitalElevationInterfaceType = null;
			public bool IsAvailable = false;
		}

		#endregion

		#region Log

		/// <summary>
		/// Logger named after this class, shared by all instances.
		/// </summary>
		protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#endregion
	}
}
