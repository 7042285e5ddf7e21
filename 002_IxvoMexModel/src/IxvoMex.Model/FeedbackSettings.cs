/*
 * Holds a restaurant's feedback status as an integer.
 */
namespace IxvoMex.Model
{
    public class FeedbackSettings
    {
        public int Status { get; set; }
    }
}
