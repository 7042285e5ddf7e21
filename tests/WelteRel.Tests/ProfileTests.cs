/*
 * Covers profile editing, password change and the write-to-us form for a signed-in diner. Each
 * check reads both the on-screen messages and what App.Server stores. Each form is first submitted
 * with bad input to see its error, and the dialog is closed with button1 before the next attempt.
 * A new device on the same data folder, or a fresh device, confirms the changes are read back: the
 * new first name in the drawer and the new password at sign-in.
 */
using System.Linq;
using QuadaTra.Device;
using Xunit;

namespace WelteRel.Tests
{
    // J23-J25: edit the profile, change the password, write to us; a new verified user signed in on the device.
    public class ProfileTests
    {
        /// <summary>
        /// Starts from a new device's introduction, jumps to its last page, and goes through the
        /// options to the sign-in form before typing.
        /// </summary>
        private static string SignIn(Device device, string mobile, string password)
        {
            device.Execute("page viewpager 3");
            device.Execute("tap introduction_signin_button");
            device.Execute("tap signin");
            device.Execute("type phone " + mobile);
            device.Execute("type password " + password);
            return device.Execute("tap signin");
        }

        [Fact]
        public void EditProfile()
        {
            var (device, userId, data) = Diner.SignIn();
            device.Execute("menu home");
            var screen = device.Execute("menu sideMenu_User_Profile");
            Assert.Contains("fName EditText \"Nila\"", screen);
            Assert.Contains("dobDay Spinner \"--Day--\"", screen);

            // Typing with no value clears the first name, so saving shows the required message.
            device.Execute("type fName");
            Assert.Contains("\"First Name is required!\"", device.Execute("tap btnSave"));
            Assert.Contains("btnSave Button \"Save\"", device.Execute("tap button1"));

            device.Execute("type fName Nilima");
            device.Execute("type lName Sen");
            device.Execute("type email nilima@example.com");
            // Values are picked by index. The stored birthday and anniversary are each expected to
            // hold the two chosen numbers, birthday first.
            device.Execute("select dobDay 3");
            device.Execute("select dobMonth 2");
            device.Execute("select annivDay 14");
            device.Execute("select annivMonth 11");
            Assert.Contains("\"Your profile updated successfully\"", device.Execute("tap btnSave"));
            var stored = App.Server.UserById(userId);
            Assert.Equal(new object[] { "Nilima", "Sen", "nilima@example.com" }, new object[] { stored.FName, stored.LName, stored.EmailId });
            Assert.Equal(new[] { 3, 2, 14, 11 }, stored.BirthDay.Concat(stored.Anniversary));

            Assert.Contains("username TextView \"Welcome, Nilima!\"", App.NewDevice(data).Execute("menu home"));
        }

        [Fact]
        public void ChangePassword()
        {
            var (device, userId, _) = Diner.SignIn();
            var mobile = App.Server.UserById(userId).MobileNumber;
            device.Execute("menu home");
            device.Execute("menu sideMenu_User_Profile");
            device.Execute("tap changePassword");
            // Save fills the three fields and taps save. It keeps that screen, closes the dialog
            // with button1 and returns the kept screen, so each call leaves the form ready for the
            // next.
            string Save(string old, string fresh, string confirm)
            {
                device.Execute("type oldPassword " + old);
                device.Execute("type newPassword " + fresh);
                device.Execute("type confirmNewPassword " + confirm);
                var screen = device.Execute("tap savePassword");
                device.Execute("tap button1");
                return screen;
            }

            // The checks fire in this order: empty field, fewer than 6 characters, new same as
            // old, then confirm mismatch. A wrong old password passes all of them and gets the
            // Error dialog.
            Assert.Contains("\"All fields are mandatory.\"", Save("nila1234", "", "secret2"));
            Assert.Contains("\"Password should be at least 6 characters.\"", Save("nila1234", "abcde", "abcde"));
            Assert.Contains("\"New password and old password cannot be the same.\"", Save("nila1234", "nila1234", "nila1234"));
            Assert.Contains("\"New password and confirm new password should match.\"", Save("nila1234", "secret2", "secret3"));
            Assert.Contains("dialog \"Error!\"", Save("wrong12", "secret2", "secret2"));
            // The successful change runs last because every earlier call uses the old password.
            Assert.Contains("\"Password updated successfully.\"", Save("nila1234", "secret2", "secret2"));

            // Fresh devices confirm that the old password is refused and the new one accepted.
            Assert.Contains("Incorrect mobile number or password", SignIn(App.NewDevice(), mobile, "nila1234"));
            Assert.Contains("[Recommended restaurants]", SignIn(App.NewDevice(), mobile, "secret2"));
        }

        [Fact]
        public void WriteToUs()
        {
            var (device, userId, _) = Diner.SignIn();
            device.Execute("menu home");
            device.Execute("menu write_us");
            // Each send reveals only the next missing field: email, then topic, then message.
            Assert.Contains("error=\"Email is required\"", device.Execute("tap sendNow"));
            device.Execute("type email nila@example.com");
            Assert.Contains("error=\"Topic is required\"", device.Execute("tap sendNow"));
            device.Execute("type topic Food");
            Assert.Contains("error=\"Message is required\"", device.Execute("tap sendNow"));
            device.Execute("type message Lovely biryani");
            var screen = device.Execute("tap sendNow");
            Assert.Contains("toast: Thanks for your feedback", screen);
            // After sending, the message box is emptied.
            Assert.Contains("message EditText \"\"", screen);
            var stored = App.Server.ContactMessages.Single(m => m.UserId == userId);
            Assert.Equal("Food: Lovely biryani", stored.Topic + ": " + stored.Message);
        }
    }
}
