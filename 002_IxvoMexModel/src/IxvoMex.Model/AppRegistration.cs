/*
 * Carries a single application identifier string.
 */
namespace IxvoMex.Model
{
    public class AppRegistration
    {
        public string AppId { get; set; }

    }
}
