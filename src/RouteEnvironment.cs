/*
 * Loads a route by its element ID. It then builds an AreaEnvironment for each area element related
 * to that route, as returned by the access procedure for the given user name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Navigator.Brivetia.Services.SensorFunctions
{
    public class RouteEnvironment
    {
        #region Fields (9)

        public int Element_ID;
        public int ID;
        public string Code;
        public string Name;
        public string StateCode;
        public string StatusCode;
        public string Info;
        public bool OrderSensitive;
        public List<AreaEnvironment> theAreas;

        #endregion Fields 

        #region Constructors (1) 

        public RouteEnvironment(GlobeDataContext db, int RouteElementID, string theUserName)
        {
            var q = from r in db.Routes
                    where r.Element_ID == RouteElementID
                    select r;
            foreach (Route theRoute in q)
            {
                Element_ID = theRoute.Element_ID;
                ID=theRoute.Route_ID;
                theAreas=new List<AreaEnvironment>();

                //Смотрим зоны привязанные к Маршруту
                foreach (Access_SelectRelationEntitiesByCodeResult sr in db.Access_SelectRelationEntitiesByCode(theUserName, "ELEMENT.AREA", RouteElementID))
                {
                    theAreas.Add(new AreaEnvironment(db,(int)sr.EnableElement_ID));
                }
            }
        }

        #endregion Constructors 
    }
}
