/*
 * Provides label font sizes scaled from the platform's Micro and Large named sizes, held in static
 * fields computed on first use of the class.
 */
namespace Dorriro.MobApp.SYROLIX.Statics
{
    /// <summary>
    /// Calculated font sizes
    /// </summary>
    public static class FontSizes
    {
        /// <summary>
        /// Each value is the Label named size multiplied by the factor in its name, so a Micro size
        /// of 10 gives 5 here and 7.5 below.
        /// </summary>
        public static double Micro_50Percent = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Micro, typeof(Xamarin.Forms.Label)) * 0.5;
        public static double Micro_75Percent = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Micro, typeof(Xamarin.Forms.Label)) * 0.75;
        public static double Large_120Percent = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Large, typeof(Xamarin.Forms.Label)) * 1.2;
        public static double Large_150Percent = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Large, typeof(Xamarin.Forms.Label)) * 1.5;
    }
}
