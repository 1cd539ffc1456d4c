using Dorriro.MobApp.SYROLIX.Entities;
using Dorriro.MobApp.SYROLIX.Pages.Base;

namespace Dorriro.MobApp.SYROLIX.Pages.Misc
{
    //Parent class of the generated code
    public abstract class ChangePasswordPageXaml
        : ModelBoundContentPage<ChangePasswordViewModel>
    {
    }
}
