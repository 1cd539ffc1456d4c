/*
 * Lets shared code pick an image on Android and receive its file path. SelectPicture opens a
 * system chooser for image content with request code 101. The result returns through
 * MainActivity's ActivityResult event, which the constructor subscribes to, so DefaultActivity
 * must already be set when the dependency service creates this object. On a matching, successful
 * result, the returned content URI is resolved to a MediaStore file path and raised through
 * OnPictureSelected.
 */
using System;
using Android.App;
using Dorriro.MobApp.SYROLIX.Droid;
using Android.Content;
using Android.Provider;
using Android.Database;
using Dorriro.MobApp.SYROLIX.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Dorriro.MobApp.SYROLIX.Droid.Services.PictureSelector))]

namespace Dorriro.MobApp.SYROLIX.Droid.Services
{
    public class PictureSelector : IPictureSelector
    {

        public event Action<string> OnPictureSelected;
        private const int ActivityCode = 101;

        public PictureSelector()
        {
            MainActivity.DefaultActivity.ActivityResult += OnActivityResultAvailable;
        }

        public void SelectPicture()
        {
            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("image/*");
            MainActivity.DefaultActivity.StartActivityForResult(
                Intent.CreateChooser(intent, "Select photo"),
                ActivityCode
            );
        }

        void OnActivityResultAvailable(object sender, ActivityResultEventArgs e)
        {
            // Results with other request codes and cancelled picks are ignored, and no event fires
            // for them.
            if (e.RequestCode == ActivityCode && e.ResultCode == Result.Ok)
            {
                if (OnPictureSelected != null)
                    OnPictureSelected(GetRealPathFromUri(e.Data.Data));
            }
        }

        /// <summary>
        /// The first query reads an id from the picked row; the second looks it up in MediaStore
        /// images and returns its Data column. A row or column that is not there gives null, which
        /// OnPictureSelected's handlers ignore.
        /// </summary>
        private string GetRealPathFromUri(Android.Net.Uri contentUri)
        {
            ICursor cursor = null;
            try
            {
                cursor = MainActivity.DefaultActivity.ContentResolver.Query(contentUri, null, null, null, null);
                cursor.MoveToFirst();
                var resultPath = cursor.GetString(0);

                // A value such as "image:42" becomes "42", the id that the MediaStore query below
                // matches against _id.
                if (resultPath.Contains(":"))
                    resultPath = resultPath.Split(':')[1];

                cursor.Close();

                cursor = MainActivity.DefaultActivity.ContentResolver.Query(
                    MediaStore.Images.Media.ExternalContentUri,
                    null,
                    "_id = ? ",
                    new String[] { resultPath },
                    null
                );
                cursor.MoveToFirst();
                string path = cursor.GetString(cursor.GetColumnIndex(MediaStore.MediaColumns.Data));

                return path;
            }
            catch (Exception)
            {
                // Any exception from either query or read, such as an empty cursor, yields a null
                // path instead of propagating to the caller.
                return null;
            }
            finally
            {
                // Closes the cursor that is open, also when a read fails.
                cursor?.Close();
            }
        }
    }
}
