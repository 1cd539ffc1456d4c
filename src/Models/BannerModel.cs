using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Models
{
    /// <summary>
    /// One promotional banner of the home page.
    /// </summary>
    public class BannerModel
    {
        public string Title { get; set; }

        public Color Background { get; set; }

        public ImageSource PromoImage { get; set; }
    }
}
