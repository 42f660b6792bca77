/*
 * Takes three raw words (before, current and after) and cuts one zone's field out of each with a
 * mask and a shift. It maps each field to a LineGuardZoneState and records which transition
 * happened between the before and current states. The after value is parsed but plays no part in
 * ChangeCode. The parameterless constructor gives the all-Norma, NoChange value.
 */
namespace Navigator.Brivetia.Services.SensorFunctions
{
    internal class LineGuardZoneValue
    {
        #region Fields (7) 

        /// <summary>
        /// These hold the fields after masking and shifting.
        /// </summary>
        public uint BeforeValue;
        public uint CurrentValue;
        public uint AfterValue;
        public LineGuardZoneState BeforeState;
        public LineGuardZoneState CurrentState;
        public LineGuardZoneState AfterState;
        public LineGuardZoneChangeState ChangeCode;

        #endregion Fields 

        #region Constructors (2) 

        public LineGuardZoneValue()
        {
            BeforeValue = 0;
            CurrentValue = 0;
            AfterValue = 0;
            BeforeState = LineGuardZoneState.Norma;
            CurrentState = LineGuardZoneState.Norma;
            AfterState = LineGuardZoneState.Norma;
            ChangeCode = LineGuardZoneChangeState.NoChange;

        }

        /// <summary>
        /// Maska selects the zone's bits in each word, and ShiftCount moves them down to bit 0. A
        /// ShiftCount of zero or less leaves the masked value unshifted. Example: Maska 0x0C,
        /// ShiftCount 2 and Current 0x0B give (0x0B &amp; 0x0C) &gt;&gt; 2 = 8 &gt;&gt; 2 = 2,
        /// which parses as KZ.
        /// </summary>
        public LineGuardZoneValue(uint Maska, int ShiftCount, uint Before, uint Current, uint After)
        {
            BeforeValue = ShiftCount > 0 ? ((Before & Maska) >> ShiftCount) : (Before & Maska);
            CurrentValue = ShiftCount > 0 ? ((Current & Maska) >> ShiftCount) : (Current & Maska);
            AfterValue = ShiftCount > 0 ? ((After & Maska) >> ShiftCount) : (After & Maska);
            BeforeState = ParseValueState(BeforeValue);
            CurrentState = ParseValueState(CurrentValue);
            AfterState = ParseValueState(AfterValue);
            // ChangeCode stays NoChange when the before and current states are equal.
            ChangeCode = LineGuardZoneChangeState.NoChange;
            if (CurrentState != BeforeState)
            {
                // Each of the four before-states has a branch for each of the three other current
                // states, so every differing pair gets its own From_To code. For example, Norma
                // before and Alarm now gives Norma_Alarm.
                switch (BeforeState)
                {
                    case LineGuardZoneState.Alarm:
                        switch (CurrentState)
                        {
                            case LineGuardZoneState.Break:
                                ChangeCode = LineGuardZoneChangeState.Alarm_Break;
                                break;

                            case LineGuardZoneState.KZ:
                                ChangeCode = LineGuardZoneChangeState.Alarm_KZ;
                                break;

                            case LineGuardZoneState.Norma:
                                ChangeCode = LineGuardZoneChangeState.Alarm_Norma;
                                break;
                        }
                       
                        break;

                    case LineGuardZoneState.Break:
                         switch (CurrentState)
                        {
                            case LineGuardZoneState.Alarm:
                                ChangeCode = LineGuardZoneChangeState.Break_Alarm;
                                break;

                            case LineGuardZoneState.KZ:
                                ChangeCode = LineGuardZoneChangeState.Break_KZ;
                                break;

                            case LineGuardZoneState.Norma:
                                ChangeCode = LineGuardZoneChangeState.Break_Norma;
                                break;
                        }
                       break;

                    case LineGuardZoneState.KZ:
                         switch (CurrentState)
                        {
                            case LineGuardZoneState.Alarm:
                                ChangeCode = LineGuardZoneChangeState.KZ_Alarm;
                                break;

                            case LineGuardZoneState.Break:
                                ChangeCode = LineGuardZoneChangeState.KZ_Break;
                                break;

                            case LineGuardZoneState.Norma:
                                ChangeCode = LineGuardZoneChangeState.KZ_Norma;
                                break;
                        }
                       break;

                    case LineGuardZoneState.Norma:
                         switch (CurrentState)
                        {
                            case LineGuardZoneState.Alarm:
                                ChangeCode = LineGuardZoneChangeState.Norma_Alarm;
                                break;

                            case LineGuardZoneState.Break:
                                ChangeCode = LineGuardZoneChangeState.Norma_Break;
                                break;

                            case LineGuardZoneState.KZ:
                                ChangeCode = LineGuardZoneChangeState.Norma_KZ;
                                break;                        
                        }
                        break;
                }
            }
        }

        #endregion Constructors 

        #region Methods (1) 

        /// <summary>
        /// Maps 0 to Norma, 1 to Alarm, 2 to KZ and 3 to Break. Any value above 3 keeps the
        /// starting Norma, so if a mask yields a wider field, those extra values read as Norma.
        /// </summary>
        private static LineGuardZoneState ParseValueState(uint val)
        {
            LineGuardZoneState state = LineGuardZoneState.Norma;
            switch (val)
            {
                case 0:
                    state = LineGuardZoneState.Norma;
                    break;
                case 1:
                    state = LineGuardZoneState.Alarm;
                    break;
                case 2:
                    state = LineGuardZoneState.KZ;
                    break;
                case 3:
                    state = LineGuardZoneState.Break;
                    break;
            }
            return state;
        }

        #endregion Methods 
    }

}
