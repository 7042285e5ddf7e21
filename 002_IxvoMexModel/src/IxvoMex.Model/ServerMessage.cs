/*
 * Message content with a title, body and note, plus a second title and message pair.
 */
namespace IxvoMex.Model
{
    public class ServerMessage
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string Note { get; set; }

        public string AdditionalTitle { get; set; }
        public string AdditionalMessage { get; set; }
    }
}
