using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Dialogs
{
    /// <summary>
    /// An alert published through App.Messenger.
    /// </summary>
    public class AlertDialogue
    {
        public AlertDialogue(string title, string message, string cancel, bool isError)
        {
            Title = title;
            Message = message;
            Cancel = cancel;
        }

        public string Title { get; }

        public string Message { get; }

        public string Cancel { get; }
    }

    /// <summary>
    /// Shows published alerts on the app's main page.
    /// </summary>
    public class Messenger
    {
        public Task Publish(AlertDialogue alert)
        {
            return Application.Current.MainPage.DisplayAlert(alert.Title, alert.Message, alert.Cancel);
        }
    }
}
