/*
 * Order status key with its integer value and display text.
 */
namespace IxvoMex.Model
{
    public class OrderStatuses
    {
        public string Key { get; set; }

        public int Value { get; set; }

        public string DisplayText { get; set; }

    }
}
