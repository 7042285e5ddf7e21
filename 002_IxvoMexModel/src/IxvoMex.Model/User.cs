/*
 * Plain data object for a user account, holding name, email, password and reset fields, social
 * sign-in flags and ids, notification preferences, mobile verification state, and birthday and
 * anniversary as integer arrays. Only the constructor has logic: it sets MobileNumber to an empty
 * string, so that property starts non-null while every other reference property starts null.
 */
namespace IxvoMex.Model
{
    public class User
    {
        public int Id { get; set; }
        public string FName { get; set; }
        public string LName { get; set; }
        public string EmailId { get; set; }
        public string Password { get; set; }
        public bool IsFacebookAuth { get; set; }
        public long FacebookId { get; set; }
        public bool IsGooglePlusAuth { get; set; }
        /// <summary>
        /// FacebookId is numeric, while GooglePlusId is a string.
        /// </summary>
        public string GooglePlusId { get; set; }
        public string Token { get; set; }
        public bool SendSMS { get; set; }
        public bool SendInAppNotification { get; set; }
        public bool SendEmail { get; set; }
        public int ResetPasswordCode { get; set; }
        public string NewPassword { get; set; }
        public string MobileNumber { get; set; }
        public int MobileVerficationCode { get; set; }
        public bool MobileVerified { get; set; }
        public string ProfilePicPath { get; set; }
        public int[] BirthDay { get; set; }
        public int[] Anniversary { get; set; }
        public User()
        {
            this.MobileNumber = string.Empty;
        }
    }
}
