namespace GartaNix
{
    /// <summary>
    /// Fires the CRM pointcut of an ad location and tells whether its rewarded ad is ready. A
    /// location string is the pointcut name in Resources/GartaNix/Pointcuts: the AdsLocation name
    /// in lower case, which is also the ads location the CRM answers with.
    /// </summary>
    public static class PointcutTrigger
    {
        public static string GetLocationString(AdsLocation location)
        {
            return location.ToString().ToLower();
        }

        public static bool IsIVAvailable(AdsLocation location)
        {
            return Singleton<LoopWrapper>.Instance.IsIVAdsAvailable(GetLocationString(location));
        }

        public static void Fire(AdsLocation location)
        {
            Singleton<LoopWrapper>.Instance.TriggerPointcut(GetLocationString(location));
        }
    }
}
