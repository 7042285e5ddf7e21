/*
 * Maps a status key string to its integer value.
 */
namespace IxvoMex.Model
{
    public class BookingStatuses
    {
        public string Key { get; set; }
        public int Value { get; set; }
    }
}
