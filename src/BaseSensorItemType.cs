/*
 * Holds a sensor fact summary as plain get/set properties over backing fields, with no logic. It
 * carries a raw FactValue, the begin and end facts, a duration, and way and speed figures.
 * DM2V2ItemType and SensorTypes derive from it and turn FactValue into a state.
 */
namespace Navigator.Brivetia.Services.SensorFunctions
{
   public class BaseSensorItemType
    {
        #region Fields (7) 

        /// <summary>
        /// The raw code read by the StateType getters of the derived classes. It is unsigned, so it
        /// is never negative.
        /// </summary>
        private uint _FactValue;
        /// <summary>
        /// The begin and end facts each carry their own time, position and areas.
        /// </summary>
        private SensorFactType _FactBegin;
        private SensorFactType _FactEnd;
        private int _FactDuration;
        private decimal _FullWay;
        private decimal _MaxSpeed;
        private decimal _AverageSpeed;

        #endregion Fields 

        #region Properties (7) 

        public uint FactValue
        {
            get { return _FactValue; }
            set { _FactValue = value; }
        }
       
        public SensorFactType FactBegin
        {
            get { return _FactBegin; }
            set { _FactBegin = value; }
        }

        public SensorFactType FactEnd
        {
            get { return _FactEnd; }
            set { _FactEnd = value; }
        }
      
        public int FactDuration
        {
            get { return _FactDuration; }
            set { _FactDuration = value;}
        }

        public decimal FullWay
        {
            get { return _FullWay; }
            set { _FullWay = value; }
        }
       
        public decimal MaxSpeed
        {
            get { return _MaxSpeed; }
            set { _MaxSpeed = value; }
        }

        public decimal AverageSpeed
        {
            get { return _AverageSpeed; }
            set { _AverageSpeed = value; }
        }

        #endregion Properties 
    }
}
