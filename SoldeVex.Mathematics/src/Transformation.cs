/*
 * Converts coordinates between reference systems and supplies the ellipsoids and plane geometry
 * behind them. Transform builds a source and a target Projection by name and passes the source
 * point through the source's out overload. It feeds the resulting lat and lon values to the
 * target, reads its Y and X back, and also returns the ratio of the two local scales. Ellipsoid
 * derives its numeric parameters from a semi-major axis and inverse flattening given as text, and
 * Transformation keeps a fixed list of them, found by name prefix. Projection supplies plane
 * defaults for distance, direction and scale, plus a factory that maps names to subclasses.
 */
using System;
using System.Linq;

namespace SoldeVex.Mathematics
{
    public class Transformation
    {
        public static readonly double RHO = 45.0 / Math.Atan(1.0); // Umrechnungsfaktor: Radiant --> Grad  ... 57.2957795130823	
        /// <summary>
        /// Order matters: GetEllipsoid returns the first entry with a matching prefix.
        /// </summary>
        private static readonly Ellipsoid[] s_ellipsoids;

        static Transformation()
        {
            s_ellipsoids = new Ellipsoid[]
            {
                new Ellipsoid("WGS 84 (1984)","6378137","298.257223563"),
                new Ellipsoid("Bessel (1841)","6377397.155","299.15281"),
                new Ellipsoid("Hayford (1924)","6378388","297.00"),
                new Ellipsoid("Krassowsky (1940)","6378245","298.30"),
                new Ellipsoid("Clarke (1880)","6378249","293.46"),
                new Ellipsoid("Clarke (1866)","6378206","294.98"),
                new Ellipsoid("Airy (1830)","6377563","299.32"),
                new Ellipsoid("Everest (1830)","6377276","300.80"),
                new Ellipsoid("WGS 66 (1966)","6378145","298.25"),
                new Ellipsoid("GRS 67 (1967)","6378160","298.25"),
                new Ellipsoid("WGS 72 (1972)","6378135","298.26"),
                new Ellipsoid("GRS 80 (1979)","6378137","298.257222101")
            };
        }

        /// <summary>
        /// "WGS 84" finds the 1984 entry; "WGS" also finds it, as it precedes WGS 66 and WGS 72,
        /// and "GRS" finds GRS 67, not GRS 80. No match gives null.
        /// </summary>
        public static Ellipsoid GetEllipsoid(string name)
        {
            foreach (Ellipsoid ell in s_ellipsoids)
                if (ell.Name.StartsWith(name))
                    return ell;
            // wir kommen nur hier an, wenn kein Ellipsoid gefunden wird.
            return null;
        }

        public static string[] EllipsoidNames
        {
            get
            {
                string[] names = new string[s_ellipsoids.Length];
                int i = 0;
                foreach (Ellipsoid ell in s_ellipsoids)
                    names[i++] = ell.Name;
                return names;
            }
        }

        public static double MittlererErdradius
        {
            get
            {
                return 6370;
            }
        }


        /// <summary>
        /// Both names go through Projection.Create with the WGS 84 ellipsoid; a name it does not
        /// recognize throws.
        /// </summary>
        public static Coordinates Transform(string crsNameFrom, Coordinates coordFrom, string crsNameTo, out double scaleFactor)
        {
            Projection pFrom = Projection.Create(crsNameFrom);
            if( pFrom == null)
                throw new Exception(
                    "Der Ausdruck \"" + crsNameFrom+ "\" kann nicht als Koordinatensystem erkannt werden. " + 
                    "Legen Sie den bevorzugten Bildausschnitt neu fest!");
            double lat;
            double lon;
            // The values come back through the out parameters and go to the target's Transform(l,
            // b) in the same order; its result is then read from Y and X.
            pFrom.Transform(coordFrom.Y, coordFrom.X, out lat, out lon);

            Projection pTo = Projection.Create(crsNameTo);
            if (pTo == null)
                throw new Exception(
                    "Der Ausdruck \"" + crsNameTo + "\" kann nicht als Koordinatensystem erkannt werden. " +
                    "Legen Sie den bevorzugten Bildausschnitt neu fest!");
            pTo.Transform(lat, lon);

            Coordinates coordinates = new Coordinates(pTo.Y, pTo.X);
            // Source scale at the input divided by target scale at the output; with the base
            // ScaleAt both are 1, giving 1.
            scaleFactor = pFrom.ScaleAt(coordFrom) / pTo.ScaleAt(coordinates);
            return coordinates;
        }
    }

    /// <summary>
    /// Name, semi-major axis and inverse flattening are kept as given text; every numeric field is
    /// derived from them once in the constructor.
    /// </summary>
    public class Ellipsoid // Rotationsellipsoid
    {
        readonly string m_name;
        readonly string m_halbachse;
        readonly string m_abplattung;
        public readonly double alpha,
                                a,       // große Halbachse: quasi Erdmittelpunkt - Äquator
                                b,       // kleine Halbachse: quasi Erdmittelpunkt - Pol
                                c,
                                d,
                                e,
                                e1,
                                e2;

        readonly double[] m_jordanKoeffizienten;

        public Ellipsoid(string name, string halbachse, string abplattung)
        {
            m_name = name;
            m_halbachse = halbachse;
            m_abplattung = abplattung;

            // alpha is the flattening, the reciprocal of the given value; for WGS 84, a = 6378137
            // and alpha = 1/298.257223563 give b ≈ 6356752.314.
            alpha = 1 / Converts.ToDouble(m_abplattung);
            a = Converts.ToDouble(m_halbachse);     // das ist die große Halbachse: quasi Erdmittelpunkt - Äquator
            b = a * (1 - alpha);                    // das ist die kleine Halbachse: quasi Erdmittelpunkt - Pol
            c = a * a / b;                          // Krümmungsradius am Pol
            d = b * b / a;                          // Meridiankrümmungsradius am Äquator
            e = Math.Sqrt(a * a - b * b);           // lineare Exzentrizität
            // e1 and e2 divide the linear eccentricity by a and by b.
            e1 = e / a;
            e2 = e / b;
            // Each coefficient is a series in even powers of e2, the first truncated after e2⁸,
            // each later one a term shorter and divided by 2, 4 and 6.
            double e22 = e2 * e2;
            double e24 = e22 * e22;
            double e26 = e24 * e22;
            double e28 = e26 * e22;
            m_jordanKoeffizienten = new double[4];
            m_jordanKoeffizienten[0] = 1 - 3.0 / 4.0 * e22 +
                                          45.0 / 64.0 * e24 -
                                          175.0 / 256.0 * e26 +
                                          11025.0 / 16384.0 * e28;
            m_jordanKoeffizienten[1] = (3.0 / 4.0 * e22 -
                                      15.0 / 16.0 * e24 +
                                      525.0 / 512.0 * e26) / 2;
            m_jordanKoeffizienten[2] = (15.0 / 64.0 * e24 -
                                      105.0 / 256.0 * e26) / 4;
            m_jordanKoeffizienten[3] = 35.0 / 512.0 * e26 / 6;
        }

        public double[] JordanKoeffizienten
        {
            get { return m_jordanKoeffizienten; }
        }

        public string Name
        {
            get { return m_name; }
        }
    }


    // Abstrakte Basisklasse für alle Projektionen
    public abstract class Projection
    {
        // constants for distance and direction call
        public const double DifferenceLimit = 1.0E-5;

        // Member
        protected string m_crsName;
        /// <summary>
        /// Null when the ellipsoid name matches no entry in Transformation's list.
        /// </summary>
        protected Ellipsoid m_ellipsoid;
        protected int zone = 0;
        /// <summary>
        /// y and x are what Transformation.Transform reads through Y and X after calling
        /// Transform(l, b).
        /// </summary>
        protected double y = 0.0;
        protected double x = 0.0;

        // Konstruktor
        public Projection(string crsName, string ellipsoidName)
        {
            m_crsName = crsName;
            m_ellipsoid = Transformation.GetEllipsoid(ellipsoidName);
        }

        public double Y
        {
            get { return y; }
        }

        public double X
        {
            get { return x; }
        }

        public Ellipsoid Ellipsoid
        {
            get { return m_ellipsoid; }
        }

        public string CrsName
        {
            get { return m_crsName; }
        }

        // default implementation is for metric projections
        public virtual bool IsMetricCrs
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Calculates the distance from one point to another and returns it in metres (default calculation)
        /// </summary>
        /// <param name="y1">Y1-coordinate</param>
        /// <param name="x1">X1-coordinate</param>
        /// <param name="y2">Y2-coordinate</param>
        /// <param name="x2">X2-coordinate</param>
        /// <returns>the distance</returns>
        public virtual double Distance(double y1, double x1, double y2, double x2)
        {
            // default implementation for plane cartesian coordinate systems
            double dX = x2 - x1;
            // Plane Euclidean distance in the units of the coordinates.
            double dY = y2 - y1;
            double dXquad = dX * dX + dY * dY;
            return dXquad == 0.0 ? 0.0 : Math.Sqrt(dXquad);
        }

        public virtual double Distance3D(double y1, double x1, double y2, double x2, double deltaH)
        {
            // default implementation for plane cartesian coordinate systems
            double dX = x2 - x1;
            double dY = y2 - y1;
            // deltaH adds a third component: a horizontal 3 with deltaH 4 gives 5.
            double dXquad = dX * dX + dY * dY;
            return (dXquad == 0.0 && deltaH == 0.0) ? 0.0 : Math.Sqrt(dXquad + deltaH * deltaH);
        }

        //	calculates the direction from one point to another
        public virtual double Direction(double y1, double x1, double y2, double x2)
        {
            // default implementation for plane cartesian coordinate systems
            double dY = y2 - y1;
            // Atan2 takes the Y difference first, so angles run from the X axis toward the Y axis
            // and are shifted into [0, 360): dY = 1, dX = 0 gives 90; dY = 0, dX = -1 gives 180;
            // dY = -1, dX = 0 gives 270.
            double dX = x2 - x1;

            // Points within DifferenceLimit on both axes count as coincident and get direction 0;
            // DistanceAndDirection reports the same case by returning false with both outputs 0.
            if (Math.Abs(dY) < DifferenceLimit && Math.Abs(dX) < DifferenceLimit)
                return 0.0;
            double direction = Math.Atan2(dY, dX) * Transformation.RHO;
            if (direction < 0.0)
                direction += 360.0;
            return direction;
        }

        public virtual bool DistanceAndDirection(double y1, double x1, double y2, double x2, out double distance, out double direction)
        {
            // default implementation for plane cartesian coordinate systems
            double dY = y2 - y1;
            double dX = x2 - x1;

            if (Math.Abs(dY) < DifferenceLimit && Math.Abs(dX) < DifferenceLimit)
            {
                direction = distance = 0.0;
                return false;
            }
            direction = Math.Atan2(dY, dX) * Transformation.RHO;
            if (direction < 0.0)
                direction += 360.0;
            distance = Math.Sqrt(dX * dX + dY * dY);
            return true;
        }

        /// <summary>
        /// Plane systems have scale 1 everywhere; Transformation.Transform divides two of these
        /// values.
        /// </summary>
        public virtual double ScaleAt(Coordinates coordinates)
        {
            return 1.0;
        }

        public virtual double ScaleAt(double y, double x)
        {
            return 1.0;
        }

        public abstract void Transform(double l, double b);
        public abstract void Transform(string lon, string lat);
        public abstract void Transform(int t, double l, double b);
        public abstract void Transform(double y, double x, out double l, out double b);
        public abstract void Transform(int t, double y, double x, out double l, out double b);

        // Factory-Methode
        public static Projection Create(string crsName)
        {
            return Create(crsName, "WGS 84");
        }

        /// <summary>
        /// Exact names come first, with "LAEA-Europe" not using ellipsoidName; other names starting
        /// with UTM need a zone from 1 to 60, and anything else, null included, gives null.
        /// </summary>
        public static Projection Create(string crsName, string ellipsoidName)
        {
            switch (crsName)
            {
                case "LAEA-Europe": return new TransformationLAEAEurope();
                case "EPSG:3857":     // http://spatialreference.org/ref/sr-org/epsg3857/
                    return new Epsg3857(ellipsoidName);                   
                case "UTM": return new UTM(ellipsoidName);
            }
            if( crsName != null && crsName.StartsWith( "UTM"))
            {
                string[] utm = crsName.Split( new char[] {' '});
                int zone;
                // The zone may follow the prefix directly or be the third of three space-separated
                // parts: "UTM32" and "UTM Zone 32" give zone 32, while "UTM 32" has two parts and
                // "UTM32N" does not parse, so both give null.
                if (utm.Length == 1 && int.TryParse(utm[0].Substring(3), out zone) && 1 <= zone && zone <= 60)
                    return new UTMfixedZone(ellipsoidName, zone);
                if (utm.Length == 3 && int.TryParse(utm[2], out zone ) && 1 <= zone && zone <= 60)
                    return new UTMfixedZone(ellipsoidName, zone);
            }
            return null;
        }
    }
}
