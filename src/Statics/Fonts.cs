/*
 * Wraps the same scaled named sizes as FontSizes in system Font values, for code that takes a Font
 * rather than a plain size.
 */
namespace Dorriro.MobApp.SYROLIX.Statics
{
    /// <summary>
    /// Fonts of calculated sizes
    /// </summary>
    public static class Fonts
    {
        /// <summary>
        /// Each size is computed again here rather than read from FontSizes, so the two classes
        /// agree only while their factors match; a Large size of 20 gives 24 at 120 percent and 30
        /// at 150 percent.
        /// </summary>
        public static Xamarin.Forms.Font Micro_50Percent = Xamarin.Forms.Font.SystemFontOfSize(Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Micro, typeof(Xamarin.Forms.Label)) * 0.5);
        public static Xamarin.Forms.Font Micro_75Percent = Xamarin.Forms.Font.SystemFontOfSize(Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Micro, typeof(Xamarin.Forms.Label)) * 0.75);
        public static Xamarin.Forms.Font Large_120Percent = Xamarin.Forms.Font.SystemFontOfSize(Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Large, typeof(Xamarin.Forms.Label)) * 1.2);
        public static Xamarin.Forms.Font Large_150Percent = Xamarin.Forms.Font.SystemFontOfSize(Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Large, typeof(Xamarin.Forms.Label)) * 1.5);
    }
}
