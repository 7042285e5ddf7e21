/*
 * Drives the app through a text-command device harness, starting from the options screen that
 * SignInTests.AtOptions returns, and asserts on the screen dump each Execute call returns. The
 * first test registers a fresh mobile number and checks the server-side user record. It then
 * enters a wrong code and a malformed code before entering the one read from the server outbox,
 * and checks the shared preferences that are written. The second test covers form validation, the
 * already-registered dialog, and a user created directly through UserServices who signs in
 * unverified and must confirm the number again. Both tests read App.Server's user and outbox lists
 * to build their expectations.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using AndroidX.Preference;
using IxvoMex.Model;
using IxvoMex.Service;
using WelteRel.Utility;
using Xunit;

namespace WelteRel.Tests
{
    // J3, J6: register a new user and verify the mobile number with the code the server texts.
    public class SignUpTests
    {
        [Fact]
        public void SignUpThroughVerification()
        {
            // A fresh number lets the later Single lookup and outbox search match only this
            // registration.
            var mobile = App.NewMobile();
            var device = SignInTests.AtOptions();
            device.Execute("tap signup");
            device.Execute("type register_UserFirstName Neha");
            // The tick drawable in the dump shows that the email passed the field's inline check
            // as it was typed.
            Assert.Contains("register_userEmail EditText \"neha@mail.com\" @drawable/tick", device.Execute("type register_userEmail neha@mail.com"));
            device.Execute("type register_userContact " + mobile);
            device.Execute("type register_userPassword neha123");
            // The expected message embeds the same fresh number after the +91 prefix, so the text
            // must match exactly for this registration.
            Assert.Contains("custom_message TextView \"Verification code has been sent to your mobile number +91" + mobile + ". It may take around 30-45 seconds to reach.\"",
                device.Execute("tap register_userAcount"));
            // Single throws if registration created no user, or more than one user, with this
            // number.
            var user = App.Server.Users.Single(u => u.MobileNumber == mobile);
            // The tuple comparison checks all three fields in one assertion, and MobileVerified
            // must still be false before any code is entered.
            Assert.Equal(("Neha", "neha@mail.com", false), (user.FName, user.EmailId, user.MobileVerified));

            Assert.StartsWith("[Mobile Number Verification]", device.Execute("tap okbutton"));
            // Running the main looper for 2.5 seconds lets the countdown tick; the pattern accepts
            // 40 to 44, so small timing differences still pass, and resend must stay disabled
            // while it runs.
            Looper.MainLooper.RunFor(TimeSpan.FromSeconds(2.5));
            Assert.Matches("timer TextView \"4[0-4] sec..\"\nbtnResendCode Button \"Resend Verification Code\" disabled", device.Screen());
            // A numeric but wrong code gives the "Alert!" dialog, while the mixed "12ab" entry
            // below gives a different "Oops!" dialog.
            device.Execute("type verificationCode 0");
            Assert.Contains("dialog \"Alert!\"\n  message TextView \"The code you entered is not correct. Please try again.\"", device.Execute("tap btnVerifyNow"));
            device.Execute("tap button1");
            device.Execute("type verificationCode 12ab");
            Assert.Contains("dialog \"Oops!\"", device.Execute("tap btnVerifyNow"));
            device.Execute("tap button2");
            // The code is the first space-separated word of the newest outbox message to this
            // number, and Last picks the most recent if several were sent.
            device.Execute("type verificationCode " + App.Server.Outbox.Last(m => m.To == mobile).Text.Split(' ')[0]);
            Assert.StartsWith("[Recommended restaurants]", device.Execute("tap btnVerifyNow"));
            var prefs = PreferenceManager.GetDefaultSharedPreferences(AppHost.TopActivity);
            Assert.True(prefs.GetBoolean("mobileverified_user", false) && prefs.GetBoolean("logged_in", false));
            // The defaults 0 and null make the comparison fail if either key was never written.
            Assert.Equal((user.Id, mobile), (prefs.GetInt("user_id", 0), prefs.GetString("mobile_number", null)));
            // The record read before verification must now report the number as verified.
            Assert.True(user.MobileVerified);
        }

        [Fact]
        public void SignUpAndVerificationChecks()
        {
            var device = SignInTests.AtOptions();
            device.Execute("tap signup");
            // Submitting the empty form must show every listed required-field error at once.
            App.Shows(device.Execute("tap register_userAcount"), "register_UserFirstNameLayout TextInputLayout error=\"First Name is required.\"",
                "register_UserphoneLayout TextInputLayout error=\"Mobile Number is required.\"", "register_passwordLayout TextInputLayout error=\"Password is required.\"");
            device.Execute("type register_UserFirstName Asha");
            // A nine-digit number, a five-character password and a partial email each trigger
            // their own message on the next submit.
            device.Execute("type register_userContact 980000000");
            device.Execute("type register_userPassword asha1");
            Assert.Contains("register_userEmail EditText \"asha@\" @drawable/cross", device.Execute("type register_userEmail asha@"));
            // The first-name layout line ending right after its type shows that its earlier error
            // was cleared.
            App.Shows(device.Execute("tap register_userAcount"), "register_UserFirstNameLayout TextInputLayout\n",
                "register_passwordLayout TextInputLayout error=\"Password should be at least 6 characters.\"",
                "register_UserphoneLayout TextInputLayout error=\"Enter 10 digit mobile number.\"", "register_emailLayout TextInputLayout error=\"Enter valid email id.\"");
            device.Execute("type register_userEmail");
            device.Execute("type register_userContact 9800000001");
            device.Execute("type register_userPassword asha123");
            // The already-registered dialog is expected for this number, and its "Go To Sign In!"
            // button leads to the sign-in screen used below.
            App.Shows(device.Execute("tap register_userAcount"), "dialog \"Alert!\"\n  message TextView \"This mobile number is already registered. Please sign in.\"",
                "button2 Button \"Go To Sign In!\"");
            Assert.StartsWith("[Sign In]", device.Execute("tap button2"));

            var mobile = App.NewMobile();
            var context = AppHost.TopActivity;
            // Creating the user through UserServices skips the app's verification screens, so
            // signing in leads to the verify-number screen with the number prefilled.
            App.Run(new UserServices(DataHolder.GetInstance.HttpClient(context), DataHolder.GetInstance.AppAnalytics(context))
                .SignUp(new User { FName = "Kiran", MobileNumber = mobile, Password = "kiran123", EmailId = "" }));
            device.Execute("type phone " + mobile);
            device.Execute("type password kiran123");
            Assert.Contains("verifyPhoneNumberEditText EditText \"" + mobile + "\"", device.Execute("tap signin"));
            device.Execute("type verifyPhoneNumberEditText");
            Assert.Contains("error=\"Mobile Number is missing.\"", device.Execute("tap verifyPhoneButton"));
            device.Execute("type verifyPhoneNumberEditText 123");
            Assert.Contains("error=\"Enter 10 digit of mobile number\"", device.Execute("tap verifyPhoneButton"));
            device.Execute("type verifyPhoneNumberEditText " + mobile);
            // Counting the outbox first lets Skip(sent).Single() require exactly one new message,
            // sent to this number.
            var sent = App.Server.Outbox.Count;
            Assert.Contains("\"Verification code has been sent to your mobile number. It may take around 30-60 seconds to reach.\"", device.Execute("tap verifyPhoneButton"));
            Assert.Equal(mobile, App.Server.Outbox.Skip(sent).Single().To);
            device.Execute("tap okbutton");
            Assert.Contains("error=\"Verification code is missing.\"", device.Execute("tap btnVerifyNow"));
            // Back on the verification screen asks whether to change the number: button1 stays on
            // verification, while back followed by button2 returns to Verify Mobile Number.
            Assert.Contains("dialog \"Please wait!\"\n  message TextView \"Do you want to change your mobile number ( +91" + mobile + " )?", device.Execute("back"));
            Assert.StartsWith("[Mobile Number Verification]\ntoolbar", device.Execute("tap button1"));
            device.Execute("back");
            Assert.StartsWith("[Verify Mobile Number]", device.Execute("tap button2"));
        }
    }
}
