namespace PlatformCommon.Galil
{
    /// <summary>
    /// Axis letters as motion controllers name their axes: 0 is A, 1 is B, ...
    /// </summary>
    public static class GUtil
    {
        public static string GetAxisLetter(int index)
        {
            return ((char)('A' + index)).ToString();
        }
    }
}
