/*
 * Derives a DM2V2State from the inherited FactValue each time StateType is read, and stores
 * nothing. Codes 0 to 7 map one by one. Codes 8 to 11 and 12 to 15 map to the Port1 states as
 * ranges, and any other value falls to Error.
 */
namespace Navigator.Brivetia.Services.SensorFunctions
{
    public class DM2V2ItemType : BaseSensorItemType
    {
        #region Properties (1)

        public DM2V2State StateType
        {
            get
            {
                switch (FactValue)
                {
                    case 0:
                        {
                            return DM2V2State.LowRotation;
                        }
                    case 1:
                        {
                            return DM2V2State.Off;
                        }
                    // Codes 2 and 6 both give KZ_Port2, and codes 3 and 7 both give Break_Port2.
                    case 2:
                        {
                            return DM2V2State.KZ_Port2;
                        }
                    case 3:
                        {
                            return DM2V2State.Break_Port2;
                        }
                    case 4:
                        {
                            return DM2V2State.HighRotation;
                        }
                    case 5:
                        {
                            return DM2V2State.Error;
                        }
                    case 6:
                        {
                            return DM2V2State.KZ_Port2;
                        }
                    case 7:
                        {
                            return DM2V2State.Break_Port2;
                        }
                    default:
                        { 
                            // Example: 10 gives KZ_Port1, 13 gives Break_Port1, and 16 or above
                            // stays Error. The two ranges do not overlap, so the order of the
                            // checks does not matter.
                            DM2V2State theState = DM2V2State.Error;
                            if (FactValue >= 8 && FactValue <= 11) { theState = DM2V2State.KZ_Port1; }
                            if (FactValue >= 12 && FactValue <= 15) { theState = DM2V2State.Break_Port1; }
                            return theState;
                        }
                }
            }
        }

        #endregion Properties 
    }
}
