/*
 * Scales sizes by the user's font-scale preference from the compatibility service. When the
 * service returns no scale, every size is left unscaled, extra factor included. Each row-height
 * property reads the service again on every access, adds a 1.1 factor, and returns an int, a
 * double or a GridLength.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class UserPrefScaleHelper
    {
        /// <summary>
        /// Scales corresponding to the user device preferences
        /// </summary>
        /// <param name="s">The size in pixels or other units</param>
        /// <returns>The corresponding scaled value</returns>
        public static double GetScaledSize(double s, double extraScaleFactor = 1.0)
        {
            var userFontScale = Service.ServiceFactory.Instance.CompatibilityService.GetUserPrefFontScale();
            if (userFontScale != null)
            {
                // Example: with a user scale of 1.5, GetScaledSize(72, 1.1) gives about 118.8. The
                // int properties then truncate this to 118.
                return userFontScale.Value * s * extraScaleFactor;
            }
            else
            {
                // The extra factor applies only together with a user scale, so without one
                // RowHeight72px is exactly 72.
                return s;
            }
        }

        public static bool HasPositiveScale
        {
            get
            {
                // True whenever the service returns any scale, even one of 1.0 or less.
                return Service.ServiceFactory.Instance.CompatibilityService.GetUserPrefFontScale() != null;
            }
        }

        public static int RowHeight40px
        {
            get
            {
                // The int cast truncates the scaled value instead of rounding it.
                return (int)GetScaledSize(40, 1.1);
            }
        }

        public static int RowHeight44px
        {
            get
            {
                return (int)GetScaledSize(44, 1.1);
            }
        }

        public static int RowHeight64px
        {
            get
            {
                return (int)GetScaledSize(64, 1.1);
            }
        }

        public static int RowHeight72px
        {
            get
            {
                return (int)GetScaledSize(72, 1.1);
            }
        }

        public static int RowHeight96px
        {
            get
            {
                return (int)GetScaledSize(96, 1.1);
            }
        }

        public static double RowHeight64pxd
        {
            get
            {
                return GetScaledSize(64, 1.1);
            }
        }

        public static GridLength RowHeight88pxgl
        {
            get
            {
                // An absolute GridLength of the scaled height, kept as a double without
                // truncation.
                return new GridLength(GetScaledSize(88, 1.1));
            }
        }

        public static GridLength RowHeight96pxgl
        {
            get
            {
                return new GridLength(GetScaledSize(96, 1.1));
            }
        }
    }
}
