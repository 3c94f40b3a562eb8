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
		private static string s_trackpoint00;
		private static string s_trackpoint01;
		private static string s_trackpoint02;
		private static string s_trackpoint03;
		private static string s_trackpoint04;
		private static string s_trackpoint05;
		private static string s_trackpoint06;
		private static string s_trackpoint07;
		private static string s_trackpoint08;
		private static string s_trackpoint10;
		private static string s_trackpoint11;
		private static string s_trackpoint12;
		private static string s_trackpoint13;
		private static string s_trackpoint14;
		private static string s_trackpoint15;
		private static string s_trackpoint16;
		private static string s_trackpoint17;
		private static string s_trackpoint18;
		private static string s_trackpoint20;
		private static string s_trackpoint21;
		private static string s_trackpoint22;
		private static string s_trackpoint23;
		private static string s_trackpoint24;
		private static string s_trackpoint25;
		private static string s_trackpoint26;
		private static string s_trackpoint27;
		private static string s_trackpoint28;
		private static string s_trackpoint29;
		private static string s_trackpoint30;
		private static string s_trackpoint31;
		private static string s_trackpoint32;
		private static string s_trackpoint33;
		private static string s_trackpoint34;
		/// <summary>
		/// Goes after every trackpoint piece when the document is built.
		/// </summary>
		private static string s_trackEnd;
		private static string s_endDocument;

		/// <summary>
		/// Builds the whole document on every read by joining the pieces, so each access returns a
		/// new string and later changes to any piece show up on the next read.
		/// </summary>
		public static string XmlDocument
		{
			// String concatenation in C# treats a null piece as empty, so a piece that was never
			// set is silently left out rather than throwing. The order here is the order in the
			// document: start, waypoints, track opening, the trackpoints, track end, end of
			// document.
			get {
				//
				// Predefined XML-dokument för att ladda databas
				//

				return
					s_startDocument +
					s_waypoints +
					s_trackStart +

					s_trackpoint00 +
					s_trackpoint01 +
					s_trackpoint02 +
					s_trackpoint03 +
					s_trackpoint04 +
					s_trackpoint05 +
					s_trackpoint06 +
					s_trackpoint07 +
					s_trackpoint08 +
					s_trackpoint10 +
					s_trackpoint11 +
					s_trackpoint12 +
					s_trackpoint13 +
					s_trackpoint14 +
					s_trackpoint15 +
					s_trackpoint16 +
					s_trackpoint17 +
					s_trackpoint18 +
					s_trackpoint20 +
					s_trackpoint21 +
					s_trackpoint22 +
					s_trackpoint23 +
					s_trackpoint24 +
					s_trackpoint25 +
					s_trackpoint26 +
					s_trackpoint27 +
					s_trackpoint28 +
					s_trackpoint29 +
					s_trackpoint30 +
					s_trackpoint31 +
					s_trackpoint32 +
					s_trackpoint33 +
					s_trackpoint34 +

					s_trackEnd +
					s_endDocument;
			}
		}
	}
}
