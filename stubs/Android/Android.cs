// Stand-in for the Android host (Mono.Android): only the members that src/Droid calls, plus what
// Android itself does for them: starting an activity, handing back the result of a picked
// picture, and answering the content queries for it from a small media store.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.OS;

namespace Android.OS
{
    /// <summary>
    /// An activity's saved state; the stand-in never keeps any.
    /// </summary>
    public class Bundle
    {
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _Text;

        Uri(string text)
        {
            _Text = text;
        }

        public static Uri Parse(string text)
        {
            return new Uri(text);
        }

        public override string ToString()
        {
            return _Text;
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();

        string GetString(int columnIndex);

        int GetColumnIndex(string columnName);

        void Close();
    }

    /// <summary>
    /// A cursor over rows held in memory.
    /// </summary>
    class MatrixCursor : ICursor
    {
        readonly string[] _Columns;
        readonly List<string[]> _Rows;
        int _Position = -1;

        public MatrixCursor(string[] columns, IEnumerable<string[]> rows)
        {
            _Columns = columns;
            _Rows = rows.ToList();
        }

        public bool MoveToFirst()
        {
            _Position = 0;
            return _Rows.Count > 0;
        }

        public string GetString(int columnIndex)
        {
            return _Rows[_Position][columnIndex];
        }

        public int GetColumnIndex(string columnName)
        {
            return Array.IndexOf(_Columns, columnName);
        }

        public void Close()
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class MediaColumns
        {
            public const string Data = "_data";
        }

        public static class Images
        {
            public static class Media
            {
                public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();
    }

    public class Intent
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";

        public Intent(string action)
        {
        }

        /// <summary>
        /// The picked content, in a result.
        /// </summary>
        public Android.Net.Uri Data { get; set; }

        public Intent SetType(string type)
        {
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent("android.intent.action.CHOOSER");
        }
    }

    /// <summary>
    /// Answers queries from the media store that the user fills with pictures: a picked document
    /// row holds "image:&lt;id&gt;", and the images table maps that id to the picture's file path.
    /// </summary>
    public class ContentResolver
    {
        const string DocumentPrefix = "content://com.android.providers.media.documents/document/";

        readonly List<string> _ImagePaths = new List<string>();

        /// <summary>
        /// Puts a picture file in the media store; returns the content address a pick of it gives.
        /// </summary>
        public Android.Net.Uri AddImage(string path)
        {
            _ImagePaths.Add(path);
            return Android.Net.Uri.Parse(DocumentPrefix + "image:" + _ImagePaths.Count);
        }

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var images = _ImagePaths.Select((path, index) => new[] { (index + 1).ToString(), path });
            if (uri.ToString() == Android.Provider.MediaStore.Images.Media.ExternalContentUri.ToString())
            {
                // Only the selection by id ("_id = ?") is served.
                return new MatrixCursor(new[] { "_id", Android.Provider.MediaStore.MediaColumns.Data }, images.Where(row => selection.Trim() != "_id = ?" || row[0] == selectionArgs[0]));
            }
            var documentId = uri.ToString().Substring(DocumentPrefix.Length);
            return new MatrixCursor(new[] { "document_id" }, new[] { new[] { documentId } });
        }
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        readonly Stack<int> _PendingRequests = new Stack<int>();

        /// <summary>
        /// What Android does when the user starts the app: creates the activity and runs OnCreate.
        /// </summary>
        public static T Launch<T>(Bundle bundle = null) where T : Activity, new()
        {
            var activity = new T();
            activity.OnCreate(bundle);
            return activity;
        }

        /// <summary>
        /// The stand-in draws nothing, so a theme changes nothing.
        /// </summary>
        public void SetTheme(int resId)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            _PendingRequests.Push(requestCode);
        }

        /// <summary>
        /// The user ends the newest activity started for a result: a pick (Ok with its data) or a
        /// cancel; Android hands it to OnActivityResult.
        /// </summary>
        public void FinishActivityForResult(Result resultCode, Intent data)
        {
            OnActivityResult(_PendingRequests.Pop(), resultCode, data);
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}
