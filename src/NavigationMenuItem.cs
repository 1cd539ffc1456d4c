namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// Kinds of page a menu item opens.
    /// </summary>
    public enum PageType
    {
        Entities,
        Entity,
        Custom
    }

    /// <summary>
    /// The pages that MainMenu.CreateCustomPage makes.
    /// </summary>
    public enum CustomPageType
    {
        MyCart,
        MyOrders,
        NearByDealers,
        UserSettings,
        ChangePassword,
        Logout
    }

    /// <summary>
    /// One entry of a menu: the page it opens and, for the generic pages, the request they send.
    /// </summary>
    public class NavigationMenuItem
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public PageType PageType { get; set; }

        public CustomPageType CustomPageType { get; set; }

        public string RequestData { get; set; }
    }
}
