/*
 * Code-behind that only loads the page's XAML layout through InitializeComponent.
 */
using Dorriro.MobApp.SYROLIX.Statics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorriro.MobApp.SYROLIX
{
    public partial class SplashPage : ContentPage
    {
        public SplashPage()
        {
            InitializeComponent();
        }
    }
}
