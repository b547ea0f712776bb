/*
 * Lists relay modes numbered from 0, so None is the default value.
 */
using PlatformCommon;

namespace Platforms.Base.TurnBox
{
    #region ENUMS
    public enum TurnBoxRCRelayMode
    {
        None,
        Direct,
        Host,
        Client,
    }
    #endregion

}
