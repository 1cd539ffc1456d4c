using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Sales;

namespace Dorriro.MobApp.SYROLIX.Pages.Sales
{
    //Parent class of the generated code
    public abstract class MyOrdersPageXaml
        : ModelBoundContentPage<MyOrdersViewModel>
    {
    }
}
