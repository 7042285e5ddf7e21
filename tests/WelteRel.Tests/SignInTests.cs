/*
 * Checks sign-in, guest mode, sign-out, forgot password and the forced-update prompt. It reads the
 * printed screens and the shared preferences and server records they leave behind. AtOptions
 * brings a started device to the options screen. SignIn types into an already open sign-in form,
 * so callers tap signin first. Restarts with App.NewDevice on the same data folder show which
 * state survives. The forced-update test changes a server setting and resets it in a finally
 * block.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using AndroidX.Preference;
using QuadaTra.Device;
using Xunit;

namespace WelteRel.Tests
{
    // J2, J4, J5, J27, J28: sign in, forgot password, guest mode, sign out, and the forced update and push token of every screen.
    public class SignInTests
    {
        // A fresh start (on a fresh folder unless given) taken past the introduction to the sign-up/sign-in options.
        internal static Device AtOptions(string data = null)
        {
            var device = App.NewDevice(data);
            device.Execute("page viewpager 3");
            // Page 3 is the introduction's last page, the one with the sign-in button.
            Assert.StartsWith("[Hello Foodie!]", device.Execute("tap introduction_signin_button"));
            return device;
        }

        /// <summary>
        /// Unlike the ProfileTests helper, this one expects the sign-in form to be open already.
        /// </summary>
        private static string SignIn(Device device, string mobile, string password)
        {
            device.Execute("type phone " + mobile);
            device.Execute("type password " + password);
            return device.Execute("tap signin");
        }

        [Fact]
        public void SignInLandsOnTheRestaurantListAndTheNextStartGoesThere()
        {
            var data = App.NewDataFolder();
            // The user's push token is removed first, so the later check proves that sign-in
            // registered it again.
            App.Server.PushTokens.Remove(1);
            var device = AtOptions(data);
            device.Execute("tap signin");
            Assert.StartsWith("[Recommended restaurants]", SignIn(device, "9800000001", "asha123"));
            var prefs = PreferenceManager.GetDefaultSharedPreferences(AppHost.TopActivity);
            // Sign-in stores the user id, the three login flags and the first name in the default
            // preferences.
            Assert.Equal(1, prefs.GetInt("user_id", 0));
            Assert.True(prefs.GetBoolean("logged_in", false) && prefs.GetBoolean("authenticated_user", false) && prefs.GetBoolean("mobileverified_user", false));
            Assert.Equal("Asha", prefs.GetString("first_name", null));
            // The saved auth token must map to user 1 on the server. The saved registration id
            // must equal the token the server received.
            Assert.Equal(1, App.Server.Tokens[prefs.GetString("authToken", null)]);
            Assert.Equal(prefs.GetString("registration_id", null), App.Server.PushTokens[1]);
            var drawer = device.Execute("menu home");
            Assert.Contains("username TextView \"Welcome, Asha!\"", drawer);
            Assert.Contains("menu sign_out", drawer);

            // Removing the token again before a restart shows that a signed-in start does not send
            // it anew.
            App.Server.PushTokens.Remove(1);
            Assert.StartsWith("[Recommended restaurants]", App.NewDevice(data).Screen());
            Assert.False(App.Server.PushTokens.ContainsKey(1));

            // Signed in and verified but no longer authenticated: the next start asks to sign in again.
            PreferenceManager.GetDefaultSharedPreferences(AppHost.TopActivity).Edit().PutBoolean("authenticated_user", false).Commit();
            // The folder is the same, so only the cleared flag differs from the restart above.
            Assert.StartsWith("[Hello Foodie!]", App.NewDevice(data).Screen());
        }

        [Fact]
        public void GuestModeThenSignInAndSignOut()
        {
            var data = App.NewDataFolder();
            var device = AtOptions(data);
            // The guest option asks first. Button2 declines and stays on the options, and button1
            // goes on to the restaurant list.
            Assert.Contains("dialog \"Limited Features!\"", device.Execute("tap anonymous"));
            Assert.StartsWith("[Hello Foodie!]\ntoolbar", device.Execute("tap button2"));
            device.Execute("tap anonymous");
            Assert.StartsWith("[Recommended restaurants]", device.Execute("tap button1"));
            var prefs = PreferenceManager.GetDefaultSharedPreferences(AppHost.TopActivity);
            // A guest gets user id -2 and a server token of its own.
            Assert.Equal(-2, prefs.GetInt("user_id", 0));
            Assert.True(prefs.GetBoolean("anonymous_login", false));
            Assert.True(App.Server.Tokens.ContainsKey(prefs.GetString("authToken", "")));
            // Only drawer lines starting with menu are kept, minus home and nearBySearch. The four
            // left must be exactly sign in, rate us, write to us and the version, in that order.
            var menu = device.Execute("menu home").Split('\n').Where(l => l.StartsWith("menu ") && !l.StartsWith("menu home") && !l.StartsWith("menu nearBySearch"));
            Assert.Equal(new[] { "menu sign_in \"Sign In\"", "menu rate_us \"Rate Us\"", "menu write_us \"Write To Us\"", "menu app_version \"1.2\"" }, menu);
            Assert.StartsWith("[Hello Foodie!]", device.Execute("menu sign_in"));
            // Guest state does not carry into a restart, which opens on the options.
            Assert.StartsWith("[Hello Foodie!]", App.NewDevice(data).Screen());

            device.Execute("tap signin");
            SignIn(device, "9800000001", "asha123");
            device.Execute("menu home");
            Assert.StartsWith("[Hello Foodie!]", device.Execute("menu sign_out"));
            prefs = PreferenceManager.GetDefaultSharedPreferences(AppHost.TopActivity);
            // The defaults equal the expected values, so the tuple passes whether sign-out removes
            // these keys or writes them. introDone must stay true.
            Assert.Equal((-1, null, false, true), (prefs.GetInt("user_id", -1), prefs.GetString("authToken", null), prefs.GetBoolean("logged_in", false), prefs.GetBoolean("introDone", false)));
            Assert.StartsWith("[Hello Foodie!]", App.NewDevice(data).Screen());
        }

        [Fact]
        public void SignInChecksForgotPasswordAndForcedUpdate()
        {
            var data = App.NewDataFolder();
            var device = AtOptions(data);
            device.Execute("tap signin");
            var screen = device.Execute("tap signin");
            // An empty submit flags both fields.
            Assert.Contains("phoneNumberLayout TextInputLayout error=\"Mobile Number is required.\"", screen);
            Assert.Contains("passwordLayout TextInputLayout error=\"Password is required.\"", screen);
            screen = SignIn(device, "980000000", "asha123");
            Assert.Contains("phoneNumberLayout TextInputLayout error=\"Enter 10 digit mobile number.\"", screen);
            // With a 9-digit number only the phone field shows an error. The password line ends
            // right after its name, with no error.
            Assert.Contains("passwordLayout TextInputLayout\n", screen);
            screen = SignIn(device, "9800000001", "wrong1");
            Assert.Contains("dialog \"Oops!\"\n  message TextView \"Incorrect mobile number or password. Please try again.\"", screen);
            device.Execute("tap button2");
            // Each tap on showpassword toggles masking: the first tap shows the text and the
            // second masks it again.
            Assert.Contains("password EditText \"wrong1\"\n", device.Execute("tap showpassword"));
            Assert.Contains("password EditText \"wrong1\" masked", device.Execute("tap showpassword"));
            Assert.Contains("intent: android.intent.action.VIEW https://www.legal-pages.example/home/termofservices", device.Execute("tap termsConditions"));
            Assert.Contains("intent: android.intent.action.VIEW https://www.legal-pages.example/home/privacypolicy", device.Execute("tap privacyPolicy"));

            device.Execute("tap forgotPassword");
            Assert.Contains("error=\"Valid Mobile Number is required.\"", device.Execute("tap fp_send_password"));
            device.Execute("type fp_mobile_number 9800000009");
            // An unregistered number gets a message dialog, which is closed with button2 before
            // the retry.
            Assert.Contains("\"This mobile number is not registered with QuadaTra.\"", device.Execute("tap fp_send_password"));
            device.Execute("tap button2");
            device.Execute("type fp_mobile_number 9800000001");
            Assert.Contains("dialog \"Success!\"\n  message TextView \"Password sent to your mobile number +919800000001. SMS may take around 30 seconds to get delivered.\"",
                device.Execute("tap fp_send_password"));
            // The last outbox entry must be the SMS to the registered number that carries the
            // password.
            Assert.Equal(new { To = "9800000001", Text = "Your QuadaTra password is asha123" }, App.Server.Outbox.Select(m => new { m.To, m.Text }).Last());
            Assert.StartsWith("[Sign In]", device.Execute("tap button1"));

            var settings = App.Server.SystemSettings;
            try
            {
                // A single-entry list of 12 gives no prompt, while the three-entry list gives the
                // Alert. Both starts use the same data folder, so only the setting differs.
                settings["minsupportedversion"] = new List<string> { "12" };
                Assert.DoesNotContain("dialog", App.NewDevice(data).Screen());
                settings["minsupportedversion"] = new List<string> { "9", "12.5", "13" };
                device = App.NewDevice(data);
                Assert.Contains("dialog \"Alert\"\n  message TextView \"QuadaTra has undergone major changes and you must update it to continue using it.\"", device.Screen());
                // Accepting the alert opens the app's store page.
                Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.quadatra.androidapp", device.Execute("tap button1"));
            }
            finally
            {
                // The list is reset to 1 even if an assertion fails. App.Server is reached
                // statically, so the setting would otherwise stay in place for later starts.
                settings["minsupportedversion"] = new List<string> { "1" };
            }
        }
    }
}
