/*
 * Shows the nearby-dealers screen. The constructor builds the XAML controls and binds a new
 * NearByDealersViewModel titled "Nearby Dealers". On the first appearance the page starts the view
 * model's load command once.
 */
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Sales;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorriro.MobApp.SYROLIX.Pages.Misc
{
    public partial class NearByDealersPage : NearByDealersPageXaml
    {
        public NearByDealersPage(NavigationMenuItem menuItem)
        {
            InitializeComponent();
            Init(menuItem);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Later appearances, such as coming back from a pushed page, skip the reload because
            // the flag is set right after the first load is started.
            if (ViewModel.IsInitialized)
                return;
            ViewModel.LoadEntityCommand.Execute(null);
            ViewModel.IsInitialized = true;
        }
        private void Init(NavigationMenuItem menuItem)
        {
            BindingContext = new NearByDealersViewModel(this);
            ViewModel.Title = "Nearby Dealers";
        }
    }
    public abstract class NearByDealersPageXaml : ModelBoundContentPage<NearByDealersViewModel> { }
}
