/*
 * Unit-tests model, service and utility rules directly, with no device: the menu sort codes, the
 * success flag of a JSON response, order-line equality by add-ons, and the e-mail check.
 */
using System.Collections.Generic;
using System.Linq;
using IxvoMex.Model;
using IxvoMex.Service;
using IxvoMex.Utility;
using Xunit;

namespace WelteRel.Tests
{
    // The rules in the model, services and utility that the jobs rest on.
    public class ModelRulesTests
    {
        /// <summary>
        /// Three items whose names, prices and display orders each give a different order. Every
        /// sort code therefore yields its own string of ids.
        /// </summary>
        private static List<MenuItemWithVariant> Items()
        {
            return new List<MenuItemWithVariant>
            {
                new MenuItemWithVariant { Id = "b", Name = "Biryani", Price = 250, DisplayOrderId = 2 },
                new MenuItemWithVariant { Id = "a", Name = "Appam", Price = 90, DisplayOrderId = 3 },
                new MenuItemWithVariant { Id = "c", Name = "Curry", Price = 180, DisplayOrderId = 1 },
            };
        }

        [Theory]
        [InlineData(0, "cba")]
        [InlineData(1, "acb")]
        [InlineData(2, "bca")]
        [InlineData(3, "abc")]
        [InlineData(9, "bac")]
        public void MenuSortCodesOrderItems(int code, string expected)
        {
            // How the expected strings read: code 0 follows DisplayOrderId (c=1, b=2, a=3), 1
            // sorts by rising price (90, 180, 250), and 2 by falling price. Code 3 sorts names A
            // to Z, and the unlisted code 9 keeps the list as built.
            var sorted = MenuService.SortMenuItems(Items(), code);
            Assert.Equal(expected, string.Concat(sorted.Select(x => x.Id)));
        }

        [Theory]
        [InlineData("Success", true)]
        [InlineData("success", true)]
        [InlineData("Fail", false)]
        [InlineData(null, false)]
        public void ResponseIsSuccessOnlyForSuccess(string s, bool expected)
        {
            // Both capitalisations count as success, and a null status does not.
            Assert.Equal(expected, new GenericJSONResponse<int> { S = s }.IsSuccess);
        }

        private static MenuItemAddOn AddOn(string id)
        {
            return new MenuItemAddOn { AddOnItem = new AddOnItem { Id = id } };
        }

        [Fact]
        public void OrderLinesDifferByTheirAddOns()
        {
            var plain = new OrderItem { Id = "1" };
            var cheese = new OrderItem { Id = "1", AddOns = new List<MenuItemAddOn> { AddOn("cheese") } };
            var cheeseAgain = new OrderItem { Id = "1", AddOns = new List<MenuItemAddOn> { AddOn("cheese") } };
            var olives = new OrderItem { Id = "1", AddOns = new List<MenuItemAddOn> { AddOn("olives") } };

            // A missing add-on list and an empty one make equal lines, while a different Id makes
            // them unequal.
            Assert.True(plain.Equals(new OrderItem { Id = "1", AddOns = new List<MenuItemAddOn>() }));
            Assert.False(plain.Equals(new OrderItem { Id = "2" }));
            Assert.True(cheese.Equals(cheeseAgain));
            // Lines with the same Id differ when their add-on ids differ. Two separate lists
            // holding the same add-on id make equal lines.
            Assert.False(cheese.Equals(olives));
            Assert.False(cheese.Equals(plain));
        }

        [Theory]
        [InlineData("diner@example.com", true)]
        [InlineData("first.last@mail.co.in", true)]
        [InlineData("diner@", false)]
        [InlineData("diner.example.com", false)]
        public void EmailCheck(string email, bool expected)
        {
            Assert.Equal(expected, UtilityMethods.IsValidEmail(email));
        }
    }
}
