namespace Promethium.CommProtocol
{
    /// <summary>
    /// The wheel's feedback messages during a firmware upload; the values are those of the same
    /// states in StateType.
    /// </summary>
    public enum MESG_COMMAND_FEEDBACK : byte
    {
        MESG_FILE_READY = 1,
        MESG_CMD_OK = 3,
        MESG_FILE_FAILED = 4,
    }
}
