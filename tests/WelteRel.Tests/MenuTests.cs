/*
 * Holds screen-reading helpers and the menu tests that use them. Ui.At turns a visible text into
 * the list path that a tap command needs. Ui.Menu parses a menu screen into categories and items.
 * Ui.OpenMenu combines them to reach a restaurant's menu after sign-in. The tests then check the
 * parsed items against server ratings and against the chosen sort, tag and veg-only filters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using QuadaTra.Device;
using Xunit;

namespace WelteRel.Tests
{
    // Where things are on the printed screen.
    internal static class Ui
    {
        // "LIST N [LIST N ...]": the list item (in its lists) that shows text.
        public static string At(string screen, string text)
        {
            // Works from the first line that shows the text in quotes, then climbs upward,
            // collecting each enclosing list item. Example: take a list line at indent 0, an item
            // marker [0] at indent 2 and the text line at indent 4. The climb meets [0] because 2
            // < 4, walks up to the first line indented less than 2, and returns that line's first
            // word followed by 0.
            var lines = screen.Split('\n');
            // Only the first match counts, so a text shown twice always resolves to its upper
            // occurrence.
            var i = Array.FindIndex(lines, l => l.Contains("\"" + text + "\""));
            Assert.True(i >= 0, text + " is not on the screen");
            var path = new List<string>();
            for (var indent = Indent(lines[i]); i >= 0; i--)
            {
                var item = Regex.Match(lines[i], @"^(\s*)\[(\d+)\]");
                // An item marker counts only when it sits left of the current indent. Sibling
                // items at the same depth are therefore skipped.
                if (item.Success && item.Groups[1].Length < indent)
                {
                    var list = i;
                    // Walks up to the first line indented less than the marker. That line names
                    // the list, and its first word becomes the list id in the path.
                    while (Indent(lines[list]) >= item.Groups[1].Length)
                    {
                        list--;
                    }
                    path.Insert(0, lines[list].Trim().Split(' ')[0] + " " + item.Groups[2].Value);
                    // The climb continues from the list line at that line's indent. Nested lists
                    // therefore put the outer list and index in front, for example outer 2 inner
                    // 0.
                    indent = Indent(lines[list]);
                    i = list;
                }
            }
            return string.Join(" ", path);
        }

        // The menu's categories, each with its items' names, prices and ratings as shown.
        public static Dictionary<string, List<(string Name, double Price, double Rating)>> Menu(string screen)
        {
            // Splits on each category label and drops the text before the first one. A category's
            // name runs from its opening quote to the next quote. ToDictionary throws if two
            // categories share a name, and a block without menuItemList makes Substring fail.
            // Items are cut at each [n] marker after menuItemList, and only pieces holding
            // tvCItemName are kept. The price is read after the rupee sign with invariant culture.
            // A missing or non-numeric rating becomes 0.
            return Regex.Split(screen, "categoryName TextView ").Skip(1).ToDictionary(c => c.Substring(1, c.IndexOf('"', 1) - 1),
                c => Regex.Split(c.Substring(c.IndexOf("menuItemList", StringComparison.Ordinal)), @"\n\s+\[\d+\]").Where(item => item.Contains("tvCItemName")).Select(item => (
                    Regex.Match(item, "tvCItemName TextView \"([^\"]*)\"").Groups[1].Value,
                    double.Parse(Regex.Match(item, "tvCItemPrice TextView \"₹([^\"]*)\"").Groups[1].Value, CultureInfo.InvariantCulture),
                    double.TryParse(Regex.Match(item, "restaurant_pop TextView \"([^\"]*)\"").Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : 0)).ToList());
        }

        // A signed-in diner on Spice Route's menu, from the restaurant list.
        public static Device OpenMenu(string option = "Check Menu")
        {
            // Finds the restaurant's row wherever it sits in the list and taps its select button.
            // It then taps the requested option on the details screen; the option defaults to
            // Check Menu.
            var (device, _, _) = Diner.SignIn();
            var screen = device.Execute("tap " + At(device.Screen(), "Spice Route") + " btn_selectres");
            device.Execute("tap " + At(screen, option));
            return device;
        }

        private static int Indent(string line)
        {
            // Counts leading whitespace. Ui.At compares these counts to tell how deeply a line is
            // nested.
            return line.Length - line.TrimStart().Length;
        }
    }

    // J10, J11: the menu by kind and category, search, an item's details with its ratings and video; then the sort,
    // tag and veg-only rules.
    public class MenuTests
    {
        [Fact]
        public void BrowseSearchAndItemDetails()
        {
            var device = Ui.OpenMenu();
            var screen = device.Screen();
            Assert.Contains("[Menu : Spice Route]", screen);
            Assert.Contains("sliding_tabs TabLayout tabs \"Food\", \"Beverages\"", screen);
            Assert.Contains("categoryDesc TextView \"Curries and biryani\"", screen);
            Assert.Contains("tvCOfferPrice TextView \" 280*\"", screen);
            Assert.Equal(260, Ui.Menu(screen)["Main Course"].Single(x => x.Name == "Butter Chicken").Price);

            Assert.Contains("Name TextView \"Hyderabadi Biryani\"", device.Execute("type appSearch biry"));
            screen = device.Execute("tap appSearch 0");
            Assert.Contains("We are showing result for the search of \"Hyderabadi Biryani\"", screen);
            // Choosing the suggestion filters the menu down to that single item across all
            // categories.
            Assert.Equal(new[] { "Hyderabadi Biryani" }, Ui.Menu(screen).Values.SelectMany(x => x).Select(x => x.Name));
            device.Execute("type appSearch pizza");
            // Pressing enter on a term with no match gives a toast and shows no active-filter
            // banner.
            screen = device.Execute("enter appSearch");
            Assert.Contains("toast: No result found", screen);
            Assert.DoesNotContain("activeSearchFilterText", screen);

            // Ui.At asserts that Paneer Tikka is still on the no-result screen, so the failed
            // search must leave the menu listed.
            screen = device.Execute("tap " + Ui.At(screen, "Paneer Tikka") + " tvCItemName");
            var ratings = App.Server.Ratings.Where(r => r.RestaurantId == 1 && r.Id == "SR101").ToList();
            Assert.Contains("[Paneer Tikka]", screen);
            Assert.Contains("txtItemPrice TextView \"₹240.00\"", screen);
            Assert.Contains("serveSize TextView \"Good For 2 people\"", screen);
            // The five-star bar is recomputed from the server's ratings for item SR101 at
            // restaurant 1. For example, 3 five-star ratings out of 4 give Math.Round(75.0) = 75%.
            // Math.Round rounds halves to even, so 62.5 would show as 62.
            Assert.Contains($"star5_percent_width TextView \"{Math.Round(100.0 * ratings.Count(r => r.Score == 5) / ratings.Count)}%\"", screen);

            Assert.Contains("Loading in 5 secs..", device.Execute("tap playVideo"));
            screen = device.Execute("wait 1");
            Assert.Contains("replay Button \"Replay\"", screen);
            Assert.Contains("wasItHelpfulText TextView \"Was this helpful?\"", screen);
        }

        [Fact]
        public void SortTagAndVegOnlyRules()
        {
            var device = Ui.OpenMenu();
            var labels = new[] { "Price: High to Low", "Price: Low to High", "Alphabetical", "Popularity", "Rating" };
            // Sort option i is row i of listGridView. The label list gives the button text
            // expected after each pick.
            for (var i = 0; i < labels.Length; i++)
            {
                device.Execute("tap menuItemsSorting");
                var screen = device.Execute("tap listGridView " + i);
                Assert.Contains("menuItemsSorting Button \"" + labels[i] + "\"", screen);
                // Popularity, at i = 3, has no shown value to check, so its categories are
                // skipped.
                foreach (var items in Ui.Menu(screen).Values.Where(x => i != 3))
                {
                    // Rows 0 and 1 compare prices, row 2 compares names and row 4 compares
                    // ratings. Rows 1 and 2 must be ascending and the others descending. For
                    // example, row 0 passes with prices 280, 260, 240 and fails with 260, 280.
                    var shown = items.Select(x => i < 2 ? x.Price : i == 2 ? (object)x.Name : x.Rating).ToList();
                    Assert.Equal((i == 1 || i == 2 ? shown.OrderBy(x => x) : shown.OrderByDescending(x => x)).ToList(), shown);
                }
            }

            // Tapping the Spicy 1 tag is expected to limit Starters to one item, while Main Course
            // keeps three.
            var tagged = device.Execute("tap " + Ui.At(device.Screen(), "Spicy 1"));
            Assert.Equal(new[] { "Chicken Tikka" }, Ui.Menu(tagged)["Starters"].Select(x => x.Name));
            Assert.Equal(3, Ui.Menu(tagged)["Main Course"].Count);

            device.Execute("tap menuItemFilter");
            var veg = Ui.Menu(device.Execute("check vegOnlySwitch"));
            // Names are sorted descending before the comparison, so the check ignores their
            // on-screen order.
            Assert.Equal(new[] { "Paneer Tikka", "Dal Makhani" }, veg.Values.SelectMany(x => x).Select(x => x.Name).OrderByDescending(x => x));
            // The Beverages tab still lists its drink with veg-only switched on.
            Assert.Contains("Sweet Lassi", device.Execute("page sliding_tabs 1"));
            device.Execute("page sliding_tabs 0");
            device.Execute("tap menuItemFilter");
            // The second check on the switch is expected to show five items across the Food
            // categories.
            Assert.Equal(5, Ui.Menu(device.Execute("check vegOnlySwitch")).Values.Sum(x => x.Count));

            device.Execute("tap menuItemFilter");
            // The path comes from the current screen's first Main Course line. Tapping it filters
            // the menu to that category alone.
            var screen2 = device.Execute("tap " + Ui.At(device.Screen(), "Main Course"));
            Assert.Contains("We are showing result for the search of \"Main Course\"", screen2);
            Assert.Equal(new[] { "Main Course" }, Ui.Menu(screen2).Keys);
        }
    }
}
