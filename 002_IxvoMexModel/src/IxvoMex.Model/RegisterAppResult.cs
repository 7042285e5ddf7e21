/*
 * Carries one Ok flag reporting a registration result.
 */
namespace IxvoMex.Model
{
    public class RegisterAppResult
    {
        public bool Ok { get; set; }
    }
}
