/*
 * Restaurant search filters by area, name, speciality and preferred cuisine.
 */
namespace IxvoMex.Model
{
    public class RestaurantSearchCriteria
    {
        public string Area { get; set; }
        public string Name { get; set; }

        public string Speciality { get; set; }
       
        public string PreferredCuisine { get; set; }


        public RestaurantSearchCriteria()
        {
            // All four filters start as empty strings, not null.
            Area = string.Empty;
            Name = string.Empty;
            Speciality = string.Empty;
            PreferredCuisine = string.Empty;
        }
    }
}
