namespace GartaNix
{
    /// <summary>
    /// Locks the screen orientation an ad asks for; the game has no other orientation handling, so
    /// the lock is only logged.
    /// </summary>
    public class OnlineLibsOrientationHelper
    {
        public enum Orientation
        {
        }

        public void LockOrientation(Orientation orientation)
        {
            Utility.Log("[GartaNix.OrientationHelper] LockOrientation " + orientation);
        }
    }
}
