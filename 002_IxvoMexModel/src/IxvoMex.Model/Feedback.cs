/*
 * Holds only a feedback Title string.
 */
namespace IxvoMex.Model
{
    public class Feedback
    {
        public string Title { get; set; }
    }
}
