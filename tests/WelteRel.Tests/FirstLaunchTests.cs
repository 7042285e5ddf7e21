/*
 * Checks the introduction pager on a brand-new data folder, and checks that finishing it is
 * remembered in that folder.
 */
using System.IO;
using QuadaTra.Device;
using Xunit;

namespace WelteRel.Tests
{
    // J1: the first start shows the introduction; a later start goes straight to the sign-up/sign-in options.
    public class FirstLaunchTests
    {
        [Fact]
        public void FirstLaunchIntroductionPages()
        {
            // A random name under the temp path gives a folder that no earlier run has written to.
            var data = Path.Combine(Path.GetTempPath(), "quadatra-" + Path.GetRandomFileName());
            var device = new Device(data);
            var screen = device.Screen();
            Assert.Contains("[Welcome to QuadaTra]", screen);
            Assert.Contains("\"Hey, Foodie!\"", screen);
            Assert.Contains("toast: Swipe right to continue", screen);
            Assert.DoesNotContain("introduction_signin_button", screen);

            Assert.Contains("\"Avoid queues\"", device.Execute("page viewpager 1"));
            Assert.Contains("\"Save time\"", device.Execute("page viewpager 2"));
            // Only the last page, index 3, offers the sign-in button; page 0 was checked not to
            // show it.
            Assert.Contains("introduction_signin_button Button", device.Execute("page viewpager 3"));
            Assert.Contains("[Hello Foodie!]", device.Execute("tap introduction_signin_button"));

            // A second Device on the same folder opens straight on the options. This shows the
            // finished introduction was read back from that folder.
            Assert.StartsWith("[Hello Foodie!]", new Device(data).Screen());
        }
    }
}
