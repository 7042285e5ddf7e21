/*
 * Line item of an order with quantity, prices, rating, add-ons and an offer. Two lines are equal
 * when their Ids match and they carry the same add-on ids, so the same dish with different add-ons
 * counts as distinct. GetHashCode uses Id only, which stays consistent because equal items always
 * share an Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxvoMex.Model
{
    public class OrderItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public int Quantity { get; set; }

        public double Price { get; set; }

        public double UnitPrice { get; set; }

        public Category Category { get; set; }

        public int ClientId { get; set; }

        public int PositionId { get; set; }

        public Rating Rating { get; set; }

        public List<MenuItemAddOn> AddOns { get; set; }

        public ItemOffer Offer { get; set; }

        public OrderItem()
        {
            // Category starts as a placeholder named N.A. rather than null.
            Category = new Category() { Name = "N.A."  };
        }

        public override bool Equals(object obj)
        {
            bool result = false; 
            if( obj is OrderItem)
            {
                OrderItem other = (OrderItem)obj;

                // Id must be non-null on this instance; a null other.Id simply compares unequal.
                if (!Id.Equals(other.Id))
                    return false;

                // When neither side has add-ons, Id alone decides.
                if((other.AddOns == null || other.AddOns.Count == 0 )
                    && (AddOns == null || AddOns.Count == 0))
                {
                    return Id.Equals(other.Id);
                }

                // When one side has add-ons and the other has none, the two are unequal.
                if (AddOns == null || other.AddOns == null)
                    return false;


                // Different counts leave result false. With equal counts each add-on id here must
                // appear in other, so add-ons [A,B] and [B,A] match.
                if(AddOns.Count == other.AddOns.Count)
                {
                    result = true;
                    foreach(MenuItemAddOn it in AddOns)
                    {
                       if(other.AddOns.Where(x => x.AddOnItem.Id == it.AddOnItem.Id).Count() == 0)
                        {
                            return false;
                        }
                    }
                }


            }

            return result;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(this.Name);
            // The text is Name, a line break, then the Id-based hash code.
            sb.Append(GetHashCode());

            return sb.ToString();
        }
    }
}
