namespace GartaNix
{
    /// <summary>
    /// The age gate rules: with the age gate on, a player whose age is not known yet must pass it,
    /// and one under the minimum age (or found not COPPA-compliant) is blocked.
    /// </summary>
    public static class Coppa
    {
        public enum COPPA_FLOW
        {
            UNKNOWN,
            NORMAL,
            SHOW_AGEGATE,
            BLOCKED
        }

        private const int MIN_AGE = 13;

        private static LoopWrapper.COMPLIANT_TYPE s_compliant = LoopWrapper.COMPLIANT_TYPE.UNCHECKED;

        /// <summary>
        /// UNKNOWN until the wrapper has its config.
        /// </summary>
        public static COPPA_FLOW GetCoppaFlow()
        {
            atlas.GameConfig config = Singleton<LoopWrapper>.Instance.GetLoopConfig();
            if (config == null)
            {
                return COPPA_FLOW.UNKNOWN;
            }
            if (!config.useAgeGate)
            {
                return COPPA_FLOW.NORMAL;
            }

            uint age = Singleton<LoopWrapper>.Instance.GetAge();
            if (age == 0)
            {
                return COPPA_FLOW.SHOW_AGEGATE;
            }
            if (age < MIN_AGE || s_compliant == LoopWrapper.COMPLIANT_TYPE.COPPA_FALSE)
            {
                return COPPA_FLOW.BLOCKED;
            }
            return COPPA_FLOW.NORMAL;
        }

        public static int GetMinAge()
        {
            return MIN_AGE;
        }

        public static void SetAgeAndGender(uint age, LoopWrapper.Gender gender)
        {
            Singleton<LoopWrapper>.Instance.SetAgeAndGender(age, gender);
        }

        public static void SetIsCompliant(LoopWrapper.COMPLIANT_TYPE compliant)
        {
            s_compliant = compliant;
        }

        /// <summary>
        /// Age and gender are tracked only for a compliant player.
        /// </summary>
        public static void SendTrackingDemographicsInfo(LoopWrapper.COMPLIANT_TYPE compliant, uint age, int gender)
        {
            if (compliant == LoopWrapper.COMPLIANT_TYPE.TRUE)
            {
                TrackingMgr.GetInstance().GlotTrackUserDemographicsInfo((int)age, gender);
            }
        }
    }
}
