namespace PlatformCommon
{
    /// <summary>
    /// One drive object: where it sits in the object dictionary and its CANopen data type.
    /// </summary>
    public class BellarexObject
    {
        public BellarexVars Var;
        public int Index;
        public int SubIndex;
        public string DataType;
    }
}
