/*
 * Builds a list page for one menu item and fills it through its view model the first time it
 * appears.
 */
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Pages.Entities
{
    /// <summary>
    /// Lists the records that the menu item's RequestData asks for.
    /// </summary>
    public class EntityListPage : ModelBoundContentPage<EntityListViewModel>
    {
        public EntityListPage(NavigationMenuItem menuItem, Page ownerPage)
        {
            // The binding context is set first, so the ItemsSource binding below resolves against
            // this view model.
            BindingContext = new EntityListViewModel(menuItem, ownerPage);
            Title = menuItem.Title;

            var entityListView = new ListView { ItemTemplate = new DataTemplate(typeof(TextCell)) };
            // Binding to "." shows each item as its own ToString text.
            entityListView.ItemTemplate.SetBinding(TextCell.TextProperty, new Binding("."));
            entityListView.SetBinding(ListView.ItemsSourceProperty, nameof(EntityListViewModel.Entities));
            Content = entityListView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // IsInitialized stops a second load when the page appears again, for example after a
            // pushed page is popped.
            if (ViewModel.IsInitialized)
                return;
            ViewModel.LoadEntitiesCommand.Execute(null);
            ViewModel.IsInitialized = true;
        }
    }
}
