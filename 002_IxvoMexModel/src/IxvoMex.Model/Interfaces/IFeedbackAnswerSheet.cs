/*
 * Contract storing untyped feedback answers keyed by a string id, readable one at a time or as one
 * dictionary.
 */
using System.Collections.Generic;

namespace IxvoMex.Model.Interfaces
{
    public interface IFeedbackAnswerSheet
    {
        void AddAnswer(string qaId, object answer);
        object GetAnswer(string qaId);
        Dictionary<string, object> GetFeedback();
    }
}
