/*
 * Holds a restaurant's menu status as a single integer.
 */
namespace IxvoMex.Model
{
    public class MenuSettings
    {
        public int Status { get; set; }
    }
}
