using System;

namespace Navigator.Brivetia.Library.Calculator
{
    /// <summary>
    /// Geodetic point in degrees: longitude first, then latitude.
    /// </summary>
    public class AngularPoint
    {
        #region Fields (2)

        public decimal Longitude;
        public decimal Latitude;

        #endregion Fields

        #region Constructors (1)

        public AngularPoint(decimal longitude, decimal latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        #endregion Constructors
    }

    /// <summary>
    /// Gauss-Kruger plane point in metres: X is the northing, Y the easting with the zone number
    /// in front of the false easting of 500000.
    /// </summary>
    public class PlainPoint
    {
        #region Fields (2)

        public decimal X;
        public decimal Y;

        #endregion Fields
    }

    /// <summary>
    /// Converts geodetic coordinates on the Krassovsky ellipsoid to the Gauss-Kruger plane by the
    /// formulas of GOST R 51794-2001.
    /// </summary>
    public class CoordinateProcessor
    {
        #region Methods (1)

        public PlainPoint AngularToPlainGOST(AngularPoint thePoint)
        {
            double L = (double)thePoint.Longitude;
            // Номер шестиградусной зоны и долгота от ее осевого меридиана в радианах
            int n = (int)Math.Floor((6 + L) / 6);
            double l = (L - (3 + 6 * (n - 1))) / 57.29577951;
            double l2 = l * l;
            double B = (double)thePoint.Latitude / 57.29577951;
            double s2 = Math.Pow(Math.Sin(B), 2);
            double s4 = s2 * s2;
            double s6 = s4 * s2;

            double x = 6367558.4968 * B - Math.Sin(2 * B) * (16002.8900 + 66.9607 * s2 + 0.3515 * s4
                - l2 * (1594561.25 + 5336.535 * s2 + 26.790 * s4 + 0.149 * s6
                + l2 * (672483.4 - 811219.9 * s2 + 5420.0 * s4 - 10.6 * s6
                + l2 * (278194 - 830174 * s2 + 572434 * s4 - 16010 * s6
                + l2 * (109500 - 574700 * s2 + 863700 * s4 - 398600 * s6)))));
            double y = (5 + 10 * n) * 1e5 + l * Math.Cos(B) * (6378245 + 21346.1415 * s2 + 107.1590 * s4 + 0.5977 * s6
                + l2 * (1070204.16 - 2136826.66 * s2 + 17.98 * s4 - 11.99 * s6
                + l2 * (270806 - 1523417 * s2 + 1327645 * s4 - 21701 * s6
                + l2 * (79690 - 866190 * s2 + 1730360 * s4 - 945460 * s6))));

            return new PlainPoint() { X = (decimal)x, Y = (decimal)y };
        }

        #endregion Methods
    }
}
