/*
 * Displays an entity screen whose binding context is an EntityViewModel built from the menu item
 * and owning page; the empty abstract class fixes the generic ModelBoundContentPage base to that
 * view model.
 */
using Xamarin.Forms;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;

namespace Dorriro.MobApp.SYROLIX.Pages.Entities
{
    public partial class EntityPage : EntityPageXaml
    {
        public EntityPage(NavigationMenuItem menuItem, Page ownerPage)
        {
            InitializeComponent();

            Init(menuItem, ownerPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag lives on the view model, so later appearances of this page skip the load
            // command.
            if (ViewModel.IsInitialized) return;
            ViewModel.LoadEntityCommand.Execute(null);
            ViewModel.IsInitialized = true;
        }

        private void Init(NavigationMenuItem menuItem, Page ownerPage)
        {
            BindingContext = new EntityViewModel(menuItem, ownerPage);
        }
    }
    public abstract class EntityPageXaml : ModelBoundContentPage<EntityViewModel>
    {
    }
}
