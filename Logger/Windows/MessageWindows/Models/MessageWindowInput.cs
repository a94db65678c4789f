/*
 * Title and text of a message box that LogMessageWindow logs and shows.
 */
namespace Britemex.Logger.Windows.MessageWindows.Models
{
    public class MessageWindowInput
    {
        public string Title { get; set; }

        public string Message { get; set; }
    }
}
