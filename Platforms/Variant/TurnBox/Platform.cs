namespace Platforms.Variant.TurnBox
{
    #region Platform
    /// <summary>
    /// All behaviour comes from PlatformTurnBox; this type adds no members.
    /// </summary>
    public class Platform : Platforms.Base.TurnBox.PlatformTurnBox
    {
        #region - Constructors -
        public Platform()
            : base()
        {

        }
        #endregion
    }
    #endregion
}
