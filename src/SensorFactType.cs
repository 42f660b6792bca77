/*
 * A plain data holder for one sensor fact: when it happened, a position identifier and the related
 * areas. Each is a get/set property over its own field, with no checks.
 */
using System;

namespace Navigator.Brivetia.Services.SensorFunctions
{
    #region Структуры данных

    public class SensorFactType
    {
        #region Fields (3)

        private DateTime _DateTimeFact;
        private string _PositionID;
        private AreaNameType[] _Areas;

        #endregion Fields 

        #region Properties (3) 

        public DateTime DateTimeFact
        {
            get { return _DateTimeFact; }
            set { _DateTimeFact = value; }
        }

        public string PositionID
        {
            get { return _PositionID; }
            set { _PositionID = value; }
        }

        /// <summary>
        /// This stays null until it is set, because nothing here creates the array.
        /// </summary>
        public AreaNameType[] Areas
        {
            get { return _Areas; }
            set { _Areas = value; }
        }

        #endregion Properties 
    }
    #endregion
}
