/*
 * Loads one area by its element ID from the database context and keeps its border points twice:
 * once as stored and once after conversion by the coordinate processor. It then answers whether a
 * given point falls inside the area. The constructor fills Width, Geometry and both point lists.
 * Contains reads Geometry to pick the test and measures only against the converted list, so the
 * caller's point must be given in those coordinates.
 */
using System.Collections.Generic;
using System.Linq;
using Navigator.Brivetia.Library.Calculator;

namespace Navigator.Brivetia.Services.SensorFunctions
{
    public class AreaEnvironment
    {
        #region Fields (12)

        public int Element_ID;
        public int ID;
        public string Code;
        public string Name;
        public string StateCode;
        public string StatusCode;
        public string Info;
        public string SCCode;
        /// <summary>
        /// Defaults to 10 when the stored width is null. Contains uses half of it as the radius of
        /// a point zone.
        /// </summary>
        public decimal Width;
        /// <summary>
        /// Selects the test in Contains: 1 point, 2 line, 3 polygon. It defaults to 1 when the
        /// stored value is null. It stays 0 if no area row matched, and then Contains returns false
        /// without touching the lists.
        /// </summary>
        public int Geometry;
        public List<NavigatorPoint> thePoints;
        /// <summary>
        /// The constructor fills this list in step with thePoints: entry i is thePoints[i]
        /// converted, so the two counts match.
        /// </summary>
        public List<NavigatorPoint> theGaussPoints;

        #endregion Fields 

        #region Constructors (1) 

        public AreaEnvironment(GlobeDataContext db, int AreaElementID)
        {
            var q = from a in db.Areas
                    where a.Element_ID == AreaElementID
                    select a;
            // Only the first matching row is used, because of the break at the end of the body.
            // With no match, every field keeps its default and both lists stay null.
            foreach (Area theArea in q)
            {
                Element_ID = theArea.Element_ID;
                ID = theArea.Area_ID;
                Code = theArea.Element.Element_Code;
                Name = theArea.Element.Element_Name;
                Width = theArea.Area_Width != null ? (decimal)theArea.Area_Width : 10;
                Geometry = theArea.Area_Geometry != null ? (int)theArea.Area_Geometry : 1;
                thePoints = new List<NavigatorPoint>();
                theGaussPoints = new List<NavigatorPoint>();
                CoordinateProcessor cp = new CoordinateProcessor();
                // Points are taken in BorderPoint_Order, and a null coordinate becomes 0. Each
                // point goes to AngularToPlainGOST as (Y, X), in that order.
                foreach (BorderPoint bp in theArea.BorderPoints.OrderBy(p => p.BorderPoint_Order))
                {
                    NavigatorPoint np = new NavigatorPoint() { X = bp.BorderPoint_X != null ? (decimal)bp.BorderPoint_X : 0, Y = bp.BorderPoint_Y != null ? (decimal)bp.BorderPoint_Y : 0 };
                    thePoints.Add(np);
                    PlainPoint pp = cp.AngularToPlainGOST(new AngularPoint(np.Y, np.X));
                    theGaussPoints.Add(new NavigatorPoint(pp.X, pp.Y));
                }
                break;
            }
        }

        #endregion Constructors 

        #region Methods (1) 
        //Функция определения вхождения точки в размещение зоны
        internal bool Contains(NavigatorPoint thePoint)
        {
            bool IsContainsPoint = false; 
            switch (Geometry)
            {
                //Точка - контроль удаления
                //Точка имеет диаметр, равный Width метров
                case 1:
                    {
                        // The count of thePoints also guards theGaussPoints[0], since both lists
                        // have the same length.
                        if (thePoints.Count > 0)
                        {
                            NavigatorPoint zonePoint = theGaussPoints[0];
                            if (zonePoint != null)
                            {
                                // Example: with the default Width of 10 the radius is 5, so a
                                // point 4.9 away is inside and one 5.1 away is not.
                                if (NavigatorUtilities.DistancePointToPoint(zonePoint, thePoint) <= (Width / 2)) IsContainsPoint = true;
                            }
                        }
                        break;
                    }
                //Линия - контроль удаления
                //Линия имеет толщину, равную Width метров
                case 2:
                    {
                        // Line zones never report containment here.
                        IsContainsPoint = false;
                        break;
                    }
                //Полигон - контроль периметра
                //Сама зона имеет толщину, равную Width метров
                case 3:
                    {
                        // The polygon is rebuilt from the converted points on every call.
                        NavigatorPolygon thePolygon = new NavigatorPolygon(theGaussPoints);
                        if (thePolygon.IsPointInner(thePoint)) IsContainsPoint = true;
                        break;
                    }
            }
            return IsContainsPoint;
        }
        #endregion Methods
    }
}
