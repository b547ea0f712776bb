namespace Platforms.Base.TurnBox
{
    /// <summary>
    /// The inputs of the G27 the wheel presents, each fed from a mapped control of another
    /// controller. NONE (0) is no input, so the map dialog gives it no row.
    /// </summary>
    public static class G27
    {
        public enum INPUTS
        {
            NONE,
            CLUTCH,
            BRAKE,
            THROTTLE,
            B1,
            B2,
            B3,
            B4,
            BX,
            BY,
            BA,
            BB,
            GEAR1,
            GEAR2,
            GEAR3,
            GEAR4,
            GEAR5,
            GEAR6,
            GEARREVERSE,
            L1,
            L2,
            L3,
            R1,
            R2,
            R3,
            LPADDLE,
            RPADDLE,
        }
    }
}
