namespace WelteRel.Utility
{
    // Values of DataHolder.MenuSortingOrder, the MenuService.SortMenuItems codes (0 display order, 1 price low to high,
    // 2 price high to low, 3 name, 4 rating), named as MenuItemSortingDialogFragment maps the positions of
    // UtilityMethods.MenuSortingOptionList to them.
    public enum MenuSortingOptions
    {
        PriceAESC = 2,
        PriceDESC = 1,
        MostPopularDESC = 3,
        AtoZ = 0,
        ZtoA = 4
    }

    // The same codes, named as MenuQuickScanViewActivity maps them back to the index of their label.
    public enum MenuSortingOption
    {
        PriceAsc = 0,
        PriceDesc = 2,
        MenuPlace = 3
    }

    public enum AddOnItemViewType
    {
        Header = 0,
        Child = 1
    }

    public static class AddOnItemAdapterType
    {
        public const int GroupTitle = (int)AddOnItemViewType.Header;
        public const int Item = (int)AddOnItemViewType.Child;
    }

    public class PartnerSettings
    {
        public enum Status
        {
            Disable = 0,
            Enable = 1
        }
    }

    public enum RestaurantOrderModeConstant
    {
        Disabled = PartnerSettings.Status.Disable
    }

    public enum InHouseOrderingStatus
    {
        Active = PartnerSettings.Status.Enable
    }

    public enum AnalyticsEvents
    {
        QuadaTra_SignIn,
        QuadaTra_SignUp
    }
}

namespace Protocols.Orders
{
    public static class OrderItemType
    {
        public const int Regular = 0;
    }
}
