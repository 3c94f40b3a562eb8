/*
 * Holds a sample GPX 1.1 document as string pieces in static fields, all filled once by the static
 * constructor. Joined in assignment order (start, waypoints, track start, the trackpoints, track
 * end, end document), they form one well-formed document with three waypoints and a single track
 * segment of 33 points. The pieces are cut at element boundaries, so a trackpoint or the waypoint
 * block can be left out without breaking the nesting, while each opening piece needs its closing
 * one.
 */
namespace SoldeVex.CaltaZo.Database
{
	/// <summary>
	/// The predefined document as data: a GPX 1.1 document cut into its pieces, with a few
	/// waypoints and one track whose trackpoints carry time and speed (m/s).
	/// </summary>
	public partial class GpsDatabaseLoadData
	{
		/// <summary>
		/// Runs once, before any static member is first read, so every piece is already set when
		/// other code joins them.
		/// </summary>
		static GpsDatabaseLoadData()
		{
			// Opens the gpx element that only s_endDocument closes. The creator text holds a
			// non-ASCII letter, so the joined text must be written out as UTF-8 to match the
			// declaration.
			s_startDocument = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
				"<gpx version=\"1.1\" creator=\"Tigersoft Brüllengine\" xmlns=\"http://www.topografix.com/GPX/1/1\">";
			// Each waypoint has lat and lon attributes in decimal degrees. The first two carry the
			// same date-and-time text in cmt and desc, written with a space and no time zone,
			// while the third carries plain words. The second waypoint's name is made of digits
			// only.
			s_waypoints =
				"<wpt lat=\"48.1374\" lon=\"11.5755\"><name>Marienplatz</name><cmt>2023-07-14 09:30:00</cmt><desc>2023-07-14 09:30:00</desc></wpt>" +
				"<wpt lat=\"48.1507\" lon=\"11.5810\"><name>42</name><cmt>2023-07-14 10:05:00</cmt><desc>2023-07-14 10:05:00</desc></wpt>" +
				"<wpt lat=\"48.1642\" lon=\"11.6056\"><name>Seehaus</name><cmt>Biergarten</cmt><desc>Am Kleinhesseloher See</desc></wpt>";
			// Opens the one track and its one segment; both stay open until s_trackEnd.
			s_trackStart = "<trk><name>Englischer Garten</name><trkseg>";
			// Each trackpoint lies 0.0008° further north and one minute later than the one before
			// it. Its time is UTC, marked by Z, and its speed sits inside extensions. Over the
			// track the speeds rise from 3.00 to 4.50, fall to 1.50 and climb again to 4.49.
			s_trackpoint00 = "<trkpt lat=\"48.14000\" lon=\"11.58000\"><time>2023-07-14T10:10:00Z</time><extensions><speed>3.00</speed></extensions></trkpt>";
			s_trackpoint01 = "<trkpt lat=\"48.14080\" lon=\"11.58083\"><time>2023-07-14T10:11:00Z</time><extensions><speed>3.37</speed></extensions></trkpt>";
			s_trackpoint02 = "<trkpt lat=\"48.14160\" lon=\"11.58165\"><time>2023-07-14T10:12:00Z</time><extensions><speed>3.72</speed></extensions></trkpt>";
			s_trackpoint03 = "<trkpt lat=\"48.14240\" lon=\"11.58244\"><time>2023-07-14T10:13:00Z</time><extensions><speed>4.02</speed></extensions></trkpt>";
			s_trackpoint04 = "<trkpt lat=\"48.14320\" lon=\"11.58319\"><time>2023-07-14T10:14:00Z</time><extensions><speed>4.26</speed></extensions></trkpt>";
			s_trackpoint05 = "<trkpt lat=\"48.14400\" lon=\"11.58390\"><time>2023-07-14T10:15:00Z</time><extensions><speed>4.42</speed></extensions></trkpt>";
			s_trackpoint06 = "<trkpt lat=\"48.14480\" lon=\"11.58456\"><time>2023-07-14T10:16:00Z</time><extensions><speed>4.50</speed></extensions></trkpt>";
			s_trackpoint07 = "<trkpt lat=\"48.14560\" lon=\"11.58519\"><time>2023-07-14T10:17:00Z</time><extensions><speed>4.48</speed></extensions></trkpt>";
			s_trackpoint08 = "<trkpt lat=\"48.14640\" lon=\"11.58578\"><time>2023-07-14T10:18:00Z</time><extensions><speed>4.36</speed></extensions></trkpt>";
			// The suffix goes from 08 to 10 here, and from 18 to 20 further down, while the times
			// still advance by one minute. A suffix is therefore no minute offset: s_trackpoint10
			// is the tenth point, nine minutes after s_trackpoint00.
			s_trackpoint10 = "<trkpt lat=\"48.14720\" lon=\"11.58636\"><time>2023-07-14T10:19:00Z</time><extensions><speed>4.17</speed></extensions></trkpt>";
			s_trackpoint11 = "<trkpt lat=\"48.14800\" lon=\"11.58692\"><time>2023-07-14T10:20:00Z</time><extensions><speed>3.90</speed></extensions></trkpt>";
			s_trackpoint12 = "<trkpt lat=\"48.14880\" lon=\"11.58750\"><time>2023-07-14T10:21:00Z</time><extensions><speed>3.57</speed></extensions></trkpt>";
			s_trackpoint13 = "<trkpt lat=\"48.14960\" lon=\"11.58810\"><time>2023-07-14T10:22:00Z</time><extensions><speed>3.21</speed></extensions></trkpt>";
			s_trackpoint14 = "<trkpt lat=\"48.15040\" lon=\"11.58873\"><time>2023-07-14T10:23:00Z</time><extensions><speed>2.84</speed></extensions></trkpt>";
			s_trackpoint15 = "<trkpt lat=\"48.15120\" lon=\"11.58940\"><time>2023-07-14T10:24:00Z</time><extensions><speed>2.47</speed></extensions></trkpt>";
			s_trackpoint16 = "<trkpt lat=\"48.15200\" lon=\"11.59012\"><time>2023-07-14T10:25:00Z</time><extensions><speed>2.14</speed></extensions></trkpt>";
			s_trackpoint17 = "<trkpt lat=\"48.15280\" lon=\"11.59087\"><time>2023-07-14T10:26:00Z</time><extensions><speed>1.86</speed></extensions></trkpt>";
			s_trackpoint18 = "<trkpt lat=\"48.15360\" lon=\"11.59167\"><time>2023-07-14T10:27:00Z</time><extensions><speed>1.66</speed></extensions></trkpt>";
			s_trackpoint20 = "<trkpt lat=\"48.15440\" lon=\"11.59249\"><time>2023-07-14T10:28:00Z</time><extensions><speed>1.53</speed></extensions></trkpt>";
			s_trackpoint21 = "<trkpt lat=\"48.15520\" lon=\"11.59332\"><time>2023-07-14T10:29:00Z</time><extensions><speed>1.50</speed></extensions></trkpt>";
			s_trackpoint22 = "<trkpt lat=\"48.15600\" lon=\"11.59415\"><time>2023-07-14T10:30:00Z</time><extensions><speed>1.56</speed></extensions></trkpt>";
			s_trackpoint23 = "<trkpt lat=\"48.15680\" lon=\"11.59496\"><time>2023-07-14T10:31:00Z</time><extensions><speed>1.71</speed></extensions></trkpt>";
			s_trackpoint24 = "<trkpt lat=\"48.15760\" lon=\"11.59575\"><time>2023-07-14T10:32:00Z</time><extensions><speed>1.94</speed></extensions></trkpt>";
			s_trackpoint25 = "<trkpt lat=\"48.15840\" lon=\"11.59649\"><time>2023-07-14T10:33:00Z</time><extensions><speed>2.24</speed></extensions></trkpt>";
			s_trackpoint26 = "<trkpt lat=\"48.15920\" lon=\"11.59720\"><time>2023-07-14T10:34:00Z</time><extensions><speed>2.58</speed></extensions></trkpt>";
			s_trackpoint27 = "<trkpt lat=\"48.16000\" lon=\"11.59785\"><time>2023-07-14T10:35:00Z</time><extensions><speed>2.95</speed></extensions></trkpt>";
			s_trackpoint28 = "<trkpt lat=\"48.16080\" lon=\"11.59848\"><time>2023-07-14T10:36:00Z</time><extensions><speed>3.32</speed></extensions></trkpt>";
			s_trackpoint29 = "<trkpt lat=\"48.16160\" lon=\"11.59906\"><time>2023-07-14T10:37:00Z</time><extensions><speed>3.68</speed></extensions></trkpt>";
			s_trackpoint30 = "<trkpt lat=\"48.16240\" lon=\"11.59964\"><time>2023-07-14T10:38:00Z</time><extensions><speed>3.99</speed></extensions></trkpt>";
			s_trackpoint31 = "<trkpt lat=\"48.16320\" lon=\"11.60020\"><time>2023-07-14T10:39:00Z</time><extensions><speed>4.23</speed></extensions></trkpt>";
			s_trackpoint32 = "<trkpt lat=\"48.16400\" lon=\"11.60078\"><time>2023-07-14T10:40:00Z</time><extensions><speed>4.41</speed></extensions></trkpt>";
			s_trackpoint33 = "<trkpt lat=\"48.16480\" lon=\"11.60138\"><time>2023-07-14T10:41:00Z</time><extensions><speed>4.49</speed></extensions></trkpt>";
			s_trackpoint34 = "<trkpt lat=\"48.16560\" lon=\"11.60202\"><time>2023-07-14T10:42:00Z</time><extensions><speed>4.48</speed></extensions></trkpt>";
			// Closes the segment and track opened by s_trackStart, so it must follow the last
			// trackpoint and precede s_endDocument.
			s_trackEnd = "</trkseg></trk>";
			s_endDocument = "</gpx>";
		}
	}
}
