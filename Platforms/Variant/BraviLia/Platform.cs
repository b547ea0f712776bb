/*
 * Declares a platform variant that behaves exactly like PlatformK01.
 */
using Platforms.Base.K01;

namespace Platforms.Variant.BraviLia
{
    #region Platform
    public class Platform : PlatformK01
	{
		#region - Constructors -
		/// <summary>
		/// Adds no setup beyond the base constructor.
		/// </summary>
		public Platform()
			: base()
		{

        }
        #endregion
    }
    #endregion
}
