/*
 * Turns the inherited FactValue into a LineGuardZoneState on every read of StateType: 0 is Norma,
 * 1 Alarm, 2 KZ and 3 Break, and any other value is Norma. This is the same table that
 * LineGuardZoneValue applies to its masked fields.
 */
namespace Navigator.Brivetia.Services.SensorFunctions
{
   public class SensorTypes : BaseSensorItemType
    {
        #region Properties (1)

        public LineGuardZoneState StateType
        {
            get
            {
                switch (FactValue)
                {
                    case 0:
                        return LineGuardZoneState.Norma;

                    case 1:
                        return LineGuardZoneState.Alarm;

                    case 2:
                        return LineGuardZoneState.KZ;

                    case 3:
                        return LineGuardZoneState.Break;

                    default:
                        return LineGuardZoneState.Norma;
                }
            }
        }

        #endregion Properties
    }
}
