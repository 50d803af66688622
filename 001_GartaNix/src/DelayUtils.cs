using UnityEngine;

/// <summary>
/// Shared waits for coroutines, so they are not allocated at every yield.
/// </summary>
public static class DelayUtils
{
    /// <summary>
    /// Waits in scaled game time.
    /// </summary>
    public static class Scaled
    {
        public static readonly WaitForSeconds WAIT_ONE_TENTH_SEC = new WaitForSeconds(0.1f);
        public static readonly WaitForSeconds WAIT_ONE_FOURTH_SEC = new WaitForSeconds(0.25f);
        public static readonly WaitForSeconds WAIT_HALF_SEC = new WaitForSeconds(0.5f);
        public static readonly WaitForSeconds WAIT_A_SEC = new WaitForSeconds(1f);
        public static readonly WaitForSeconds WAIT_TWO_SEC = new WaitForSeconds(2f);
        public static readonly WaitForSeconds WAIT_THREE_SEC = new WaitForSeconds(3f);
        public static readonly WaitForSeconds WAIT_FIVE_SEC = new WaitForSeconds(5f);
        public static readonly WaitForSeconds WAIT_SEVEN_SEC = new WaitForSeconds(7f);
        public static readonly WaitForSeconds WAIT_TEN_SEC = new WaitForSeconds(10f);
    }
}
