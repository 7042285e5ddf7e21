/*
 * Named group of variants with a rule dictionary and its display text.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class MenuItemVariantGroup 
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Dictionary<string, object> Rule { get; set; }
        public string RuleDisplay { get; set; }
    }
}
