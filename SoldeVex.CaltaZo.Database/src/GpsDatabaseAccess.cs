using System.Runtime.InteropServices;
using SoldeVex.Utilities;

namespace SoldeVex.CaltaZo.Database
{
	/// <summary>
	/// The Guid attribute fixes the CLSID that the host looks up, so changing it needs the class to
	/// be registered again.
	/// </summary>
	[ComVisible(true)]
	[Guid("B06F0EDA-945A-34F8-9479-6923C2F9DCB4")]
	public class GpsDatabaseAccess : IGpsDatabaseAccess
	{
		/// <summary>
		/// COM creates the object through this public parameterless constructor, so it must stay.
		/// </summary>
		public GpsDatabaseAccess()
		{
		}

		/// <summary>
		/// This method will be called by Regasm if /codebase is used as switch.
		/// </summary>
		[ComRegisterFunction]
		static void RegisterFunction(System.Type t)
		{
			// The key is built from the class GUID in registry form, so registering under Regasm
			// /codebase adds the category subkey under this class's own CLSID entry.
			string keyName = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
			Microsoft.Win32.RegistryKey implementedCategories = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyName, true);
			// If Regasm has not created the Implemented Categories key, registration skips the
			// category rather than failing.
			if( !(implementedCategories == null) )
				implementedCategories.CreateSubKey(ImplementedCategoriesGuid);
		}
		[ComUnregisterFunction]
		static void UnregisterFunction(System.Type t)
		{
			string keyName = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
			// Unregistering opens the same key path that registration used.
			Microsoft.Win32.RegistryKey implementedCategories = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyName, true);
			// DeleteSubKey is called with false, so unregistering does not throw when the category
			// subkey is already gone.
			if( !(implementedCategories == null) )
				implementedCategories.DeleteSubKey(ImplementedCategoriesGuid, false);
		}

		/* Guid of the implemented category under which this class is registered.
		 */
		public static readonly string ImplementedCategoriesGuid = "{8BE02F24-766C-4ba3-A744-42FF0E3F8564}";

		#region PropertiesAndMethods
		// Properties

		private string _gpsDatabaseName = "Tigersoft Brüllengine";

		public virtual string GpsDatabaseName { get { return _gpsDatabaseName; } }

		private string _gpsDatabaseTitle = "Tigersoft Spezialdatenbank";

		public virtual string GpsDatabaseTitle { get { return _gpsDatabaseTitle; } }

		private string _gpsDatabaseHint = "Tigersoft Spezialdatenbank - echt freakig!";

		public virtual string GpsDatabaseHint { get { return _gpsDatabaseHint; } }

		public virtual string GpsInitializeMenuText { get { return "&Initialisierung..."; } }

		public virtual string GpsLoadDataMenuText { get { return "Daten aus der Datenbank &laden"; } }

		public virtual string GpsSaveDataMenuText { get { return "Daten zurück&schreiben"; } }

		// Methods

		public virtual string GpsInitialize(int hwnd)
		{
			// This method is called when the serial port is configured for this database (the Defaultconstructor is called at the same time).
			System.Windows.Forms.MessageBox.Show(new SoldeVex.Windows.Utilities.TemporaryOwner(hwnd), "Hello from GpsInitialize");
			// All calls except GpsLoadData answer with the standard response from
			// XmlDocuments.MakeResponse.
			return XmlDocuments.MakeResponse();
		}

		/// <summary>
		/// GpsConnect shows no message box and always returns a standard response.
		/// </summary>
		public virtual string GpsConnect(int hwnd)
		{
			// This method is called when the serial port is opened for this database. Here, it can be decided, whether or not this application
			// really wants to open the port (e.g. because it can read the instrument ID from the serial port)
			return XmlDocuments.MakeResponse();
		}

		public virtual string GpsDisconnect(int hwnd)
		{
			// This method is called when the serial port is closed for this database.
			System.Windows.Forms.MessageBox.Show(new SoldeVex.Windows.Utilities.TemporaryOwner(hwnd), "Hello from GpsDisconnect");
			return XmlDocuments.MakeResponse();
		}

		public virtual string GpsLoadData(int hwnd)
		{
			// This method is called when the user chooses the menu "load data from database"
			// Here, you can implement your own way to get gps points from whatever source you want to
			System.Windows.Forms.MessageBox.Show(new SoldeVex.Windows.Utilities.TemporaryOwner(hwnd),
				string.Format("The method \"GpsLoadData\" returns a string of {0} bytes.", Str.Length(GpsDatabaseLoadData.XmlDocument)));
			// The stored document is returned as it is, and the length shown in the message above
			// is measured on that same string.
			return GpsDatabaseLoadData.XmlDocument;
		}

		public virtual string GpsSaveData(int hwnd, string xmlDataString)
		{
			// This method is called when the user chooses the menu "save data back to database"
			// Here, you can implement your own way to store gps points somewhere
			System.Windows.Forms.MessageBox.Show(new SoldeVex.Windows.Utilities.TemporaryOwner(hwnd),
				string.Format("The method \"GpsSaveData\" recieved a string of {0} bytes.", Str.Length(xmlDataString)));
			return XmlDocuments.MakeResponse();
		}
		#endregion
	}
}
