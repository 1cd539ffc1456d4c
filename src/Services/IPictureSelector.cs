using System;

namespace Dorriro.MobApp.SYROLIX.Services
{
    /// <summary>
    /// Lets the user pick a picture; the file path of the pick comes back through OnPictureSelected.
    /// </summary>
    public interface IPictureSelector
    {
        event Action<string> OnPictureSelected;

        void SelectPicture();
    }
}
