/*
 * Collects a user's feedback answers for a restaurant and order, keyed by question id and stamped
 * with the local time of creation. AddAnswer inserts or replaces an answer, GetAnswer returns null
 * for an unknown id, and GetFeedback returns the live dictionary, so changes made through it show
 * up in the sheet.
 */
using System;
using System.Collections.Generic;
using IxvoMex.Model.Interfaces;

namespace IxvoMex.Model
{
    public class RestaurantFeedbackAnswerSheet : IFeedbackAnswerSheet
    {
        public int UserId { get; set; }
        public string UserName { get; set; }

        public int RestaurantId { get; set; }
        public string RestaurantName { get; set; }
        public string RestaurantArea { get; set; }

        public int OrderId { get; set; }

        public DateTime When { get; set; }

        public Dictionary<string,object>Feedback { get; set; }

        public RestaurantFeedbackAnswerSheet()
        {
            Feedback = new Dictionary<string, object>();
            // When holds local time at construction, not UTC.
            When = DateTime.Now; 
        }

        public void AddAnswer(string qaId, object answer)
        {
            // Adding the same id twice keeps only the latest answer.
            if(! Feedback.ContainsKey(qaId))
            {
                Feedback.Add(qaId, answer);
            }
            else
            {
                Feedback[qaId] = answer;
            }
        }

        public object GetAnswer(string qaId)
        {
            // Null means the id was not answered, but a stored null answer looks the same.
            object result = null;
            if(Feedback.ContainsKey(qaId))
            {
                result = Feedback[qaId]; 
            }

            return result; 
        }

        public Dictionary<string, object> GetFeedback()
        {
            return Feedback; 
        }
    }
}
