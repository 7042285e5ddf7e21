/*
 * Defines one feedback question: its text, id, answer type, active flag, display order, whether
 * the system added it, and a free-form metadata dictionary.
 */
using System;
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class FeedbackQA
    {
        public string Question { get; set; }

        public string Id { get; set; }

        public Enums.FeedbackFormQAType Type { get; set; }

        public bool IsActive { get; set; }

        public int Order { get; set; }

        public bool IsSystemAdded { get; set; }

        public Dictionary<string, object> Meta { get; set; }
    }
}
