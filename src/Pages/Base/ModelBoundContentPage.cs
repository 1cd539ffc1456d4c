/*
 * Gives a ContentPage typed access to its view model by casting the binding context to TViewModel.
 */
using Xamarin.Forms;
using Dorriro.MobApp.SYROLIX.ViewModels;
using Dorriro.MobApp.SYROLIX.ViewModels.Base;

namespace Dorriro.MobApp.SYROLIX.Pages.Base
{
    public abstract class ModelBoundContentPage<TViewModel> : ContentPage
        where TViewModel : BaseViewModel
    {

        protected ModelBoundContentPage()
            : base()
        {
        }

        protected TViewModel ViewModel
        {
            get
            {
                // The as-cast yields null whenever the context is not a TViewModel, including
                // before any context is set.
                return base.BindingContext as TViewModel;
            }
        }

        /// <summary>
        /// This setter-only new property hides the base one, so it applies only when the page is
        /// referenced through this type; it also raises a BindingContext change notification.
        /// </summary>
        public new TViewModel BindingContext
        {
            set
            {
                base.BindingContext = value;

                OnPropertyChanged( "BindingContext" );
            }
        }
    }
}
