namespace PlatformCommon
{
    /// <summary>
    /// The platform's command channel, handed out by GetObject("Command"). No part sends a command
    /// through it yet, so it has no members.
    /// </summary>
    public class CommandManager
    {
    }
}
