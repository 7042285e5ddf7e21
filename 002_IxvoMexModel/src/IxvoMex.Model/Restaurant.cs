using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class Restaurant
    {
        /// <summary>
        /// Creates the menu, feedback and in-house ordering settings plus two lists, so those can
        /// be read without null checks. Cuisines, Deals, TodaysSpecial, WHTimingDisplay, Meta and
        /// the other lists stay null.
        /// </summary>
        public Restaurant():base()
        {
            BillSizeForTwo = 0.00;
            WorkingHours = new List<TimingItem>();
            MenuSettings = new MenuSettings();
            FeedBackSettings = new FeedbackSettings();
            InHouseOrderingSetting = new InHouseOrderingSettings();
            AppTodaysSpecialDisplay = new List<string>(); 
        }
        public string Name { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string Area { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string PinCode { get; set; }

        /// <summary>
        /// Latitude and Longitude are stored as doubles. DistanceInKM is a separate field and is
        /// not computed from them here.
        /// </summary>
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string BrandImagePath { get; set; }

        public bool IsDealAvailable { get; set; }

        public bool PureVeg { get; set; }

        public string MobileNumberPrimary { get; set; }

        public string MobileNumberSecondary { get; set; }

        public string LandLinePrimary { get; set; }

        public string LandLineSecondary { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Cuisine List on DB 
        /// </summary>
        public List<string> Cuisines { get; set; }

        /// <summary>
        /// For DB to entered by Restaurant 
        /// </summary>
        public string Speciality { get; set; }

        /// <summary>
        /// What should be displayed In UI 
        /// Patch for the newly added field addresses the need to allow search keywords to be separated by comma
        /// Instead of Semicolon since the values were coming from DB with comma separated.
        /// </summary>
        public string AppCuisinesDisplay { get; set; }

        public string AppFamousCuisinesDisplay { get; set; }

        public string AppServingTypeDisplay { get; set; }

        /// <summary>
        /// $$, $ , $$$
        /// </summary>
        public string AppTypeOfDisplay { get; set; }

        public string CompleteBrandImagePath { get; set; }

        /// <summary>
        /// Entered at DB level 
        /// </summary>
        public List<TimingItem> WorkingHours { get; set; }

        /// <summary>
        /// Display Text for UI 
        /// </summary>
        public List<string> WHTimingDisplay { get; set; }

        public List<string> Meta { get; set; }

        public double BillSizeForTwo { get; set; }

        public int TotalTables { get; set; }

        public string WebsiteURL { get; set; }

        public string TINNumber { get; set; }

        /// <summary>
        /// The constructor does not create this one, unlike the other settings objects, so it
        /// starts null.
        /// </summary>
        public TableBookingSetting TableBookingSetting { get; set; }

        public MenuSettings MenuSettings { get; set; }

        public FeedbackSettings FeedBackSettings { get; set; }

        public InHouseOrderingSettings InHouseOrderingSetting { get; set; }

        public string AppMetaDisplay { get; set; }

        /// <summary>
        /// Holds display strings. TodaysSpecial holds MenuItems and starts null.
        /// </summary>
        public List<string> AppTodaysSpecialDisplay { get; set; }

        public List<MenuItem> TodaysSpecial { get; set; }

        public List<string> ServingType { get; set; }

        /// <summary>
        /// Cafe, bar, Restaurant rather than hard coding it 
        /// </summary>
        public List<string> TypeOf { get; set; }

        /// <summary>
        /// Score at DB level 
        /// </summary>
        public int Score { get; set; }

        public List<Deal> Deals { get; set; }

        public double DistanceInKM { get; set; }

        public string TaxNoteText { get; set; }

        /// <summary>
        /// A list of pairs rather than a dictionary, so order is kept and keys may repeat.
        /// </summary>
        public List<KeyValuePair<string, string>> CashbackOffers { get; set; }

        /// <summary>
        /// Stored as given, and not derived here from RatedQAs or TotalTimeRated.
        /// </summary>
        public double GuestAvgRating { get; set; }

        public int TotalTimeRated { get; set; }

        /// <summary>
        /// Pairs each string key with a double. As a list, it allows duplicate keys and keeps
        /// order.
        /// </summary>
        public List<KeyValuePair<string,double>> RatedQAs { get; set; }

        public string LogoImagePath { get; set; }
    }
}
