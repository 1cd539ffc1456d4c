/*
 * Side menu page that loads the menu list once, when it first appears. Tapping a row opens that
 * model's item list in the root page's detail navigation and then closes the menu.
 */
using System;
using Dorriro.MobApp.SYROLIX.ViewModels.Home;
using Xamarin.Forms;
using Dorriro.MobApp.SYROLIX.Pages.Sales;

namespace Dorriro.MobApp.SYROLIX.Pages.Home
{
    public partial class MenuPage : MenuPageXaml
    {
        public MenuPage(RootPageMaster rootPage)
        {
            InitializeComponent();
            Init(rootPage);
        }

        RootPageMaster RootPage { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag keeps later appearances, such as reopening the menu, from loading the list
            // again.
            if (ViewModel.IsInitialized == false)
            {
                ViewModel.LoadEntitiesCommand.Execute(null);
                ViewModel.IsInitialized = true;
            }
        }

        async void EntityItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tapped item that is not a SideMenuItem opens the list with id 0 and an empty name.
            await RootPage.Detail.Navigation.PushAsync(new ItemListPage((e.Item as SideMenuItem)?.ModelId ?? 0, (e.Item as SideMenuItem)?.ModelName ?? string.Empty));
            RootPage.IsPresented = false;
        }

        void OnEntitySelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection removes the highlight and lets the same row be tapped again.
            EntityListView.SelectedItem = null;
        }

        private void Init(RootPageMaster rootPage)
        {
            RootPage = rootPage;
            this.BindingContext = new MenuViewModel(this);
        }
    }
    
    public abstract class MenuPageXaml : Dorriro.MobApp.SYROLIX.Pages.Base.ModelBoundContentPage<ViewModels.Home.MenuViewModel> {}
}
