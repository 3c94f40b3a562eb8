using System.Runtime.InteropServices;
using System.Xml;

namespace SoldeVex.CaltaZo.Database
{
	[ComVisible(false)]
	public partial class GpsDatabaseLoadData
	{
		/// <summary>
		/// Pieces are static and shared by all callers; each one holds raw XML text, not a parsed
		/// node.
		/// </summary>
		private static string s_startDocument;
		private static string s_waypoints;
		private static string s_trackStart;
		private static string s_trackStart00;
		private static string s_trackStart01;
		private static string s_trackStart02;
		private static string s_trackStart03;
		private static string s_trackStart04;
		private static string s_trackStart05;
		private static string s_trackStart06;
		private static string s_trackStart07;
		private static string s_trackStart08;
		private static string s_trackStart10;
		private static string s_trackStart11;
		private static string s_trackStart12;
		private static string s_trackStart13;
		private static string s_trackStart14;
		private static string s_trackStart15;
		private static string s_trackStart16;
		private static string s_trackStart17;
		private static string s_trackStart18;
		private static string s_trackStart20;
		private static string s_trackStart21;
		private static string s_trackStart22;
		private static string s_trackStart23;
		private static string s_trackStart24;
		private static string s_trackStart25;
		private static string s_trackStart26;
		private static string s_trackStart27;
		private static string s_trackStart28;
		private static string s_trackStart29;
		private static string s_trackStart30;
		private static string s_trackStart31;
		private static string s_trackStart32;
		private static string s_trackStart33;
		private static string s_trackStart34;
		/// <summary>
		/// Goes after every numbered track piece when the document is built.
		/// </summary>
		private static string s_trackEnd;
		private static string s_objects;

		/// <summary>
		/// Builds the whole document on every read by joining the pieces, so each access returns a
		/// new string and later changes to any piece show up on the next read.
		/// </summary>
		public static string XmlDocument
		{
			// String concatenation in C# treats a null piece as empty, so a piece that was never
			// set is silently left out rather than throwing. The order here is the order in the
			// document: start, waypoints, track opening, the numbered track pieces, track end,
			// objects.
			get {
				//
				// Predefined XML-dokument för att ladda databas
				//

				return
					s_startDocument +
					s_waypoints +
					s_trackStart +

					s_trackStart00 +
					s_trackStart01 +
					s_trackStart02 +
					s_trackStart03 +
					s_trackStart04 +
					s_trackStart05 +
					s_trackStart06 +
					s_trackStart07 +
					s_trackStart08 +
					s_trackStart10 +
					s_trackStart11 +
					s_trackStart12 +
					s_trackStart13 +
					s_trackStart14 +
					s_trackStart15 +
					s_trackStart16 +
					s_trackStart17 +
					s_trackStart18 +
					s_trackStart20 +
					s_trackStart21 +
					s_trackStart22 +
					s_trackStart23 +
					s_trackStart24 +
					s_trackStart25 +
					s_trackStart26 +
					s_trackStart27 +
					s_trackStart28 +
					s_trackStart29 +
					s_trackStart30 +
					s_trackStart31 +
					s_trackStart32 +
					s_trackStart33 +
					s_trackStart34 +

					s_trackEnd +
					s_objects;
			}
		}
	}
}
