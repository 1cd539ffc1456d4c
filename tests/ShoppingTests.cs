/*
 * Drives the app's shopping screens end to end through the Phone helpers, one test at a time as
 * the assembly attribute sets. Each test signs a user in, either the default account or a new one
 * from NewUser, then opens pages from the home menu or the side menu, acts on controls found by
 * name, and asserts on list rows, labels and alerts. The static helpers at the bottom turn list
 * views into plain row objects and repeat multi-step gestures. Most probes go through Wait,
 * because pages fill their data later; a probe that returns null or false, or throws, is retried
 * for up to ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX;
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Pages.Entities;
using Dorriro.MobApp.SYROLIX.Pages.Home;
using Dorriro.MobApp.SYROLIX.Pages.Misc;
using Dorriro.MobApp.SYROLIX.Pages.Sales;
using Dorriro.MobApp.SYROLIX.ViewModels.Home;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Dorriro.Tests.Phone;

namespace Dorriro.Tests
{
    public class ShoppingTests
    {
        [Fact]
        public void HomeShowsBannersTheUsersOrdersAndOpensTheMenuItems()
        {
            // The default account is the one whose orders include SO-00001, as the order check
            // below expects.
            StartSignedIn();
            var home = (HomePage)Shown;

            Assert.Equal(3, Descendants(home).OfType<Image>().Count());
            // Tree order matters: the orders list is the first ListView under the home page, while
            // OpenMenuItem takes the last one as the menu.
            var orders = Descendants(home).OfType<ListView>().First();
            // ItemsSource is null until the orders arrive, so the ?. makes the probe return null
            // and Wait tries again.
            Assert.Contains("SO-00001", Wait(() => orders.ItemsSource?.Cast<OrderDetail>().Select(o => o.OrderID).ToList()));
            var opened = new Dictionary<string, Type>
            {
                ["My Cart"] = typeof(MyCartPage), ["My Orders"] = typeof(MyOrdersPage), ["Nearby Dealers"] = typeof(NearByDealersPage),
                ["User Settings"] = typeof(UserSettingsPage), ["Change Password"] = typeof(ChangePasswordPage), ["Logout"] = typeof(LogoutPage)
            };
            foreach (var item in opened)
            {
                // OpenMenuItem waits until Shown is no longer the home page, so the type check is
                // made on the pushed page.
                Assert.IsType(item.Value, OpenMenuItem(item.Key));
                // The pop is not awaited; the next OpenMenuItem first waits for the home page to
                // show again, and would time out if this pop were left out.
                home.Navigation.PopAsync();
            }
        }

        [Fact]
        public void SideMenuGroupsTheCountrysModelsByTypeAndOpensAModel()
        {
            StartSignedIn();
            var root = (RootPageMaster)Xamarin.Forms.Platform.Android.Screen.Application.MainPage;
            // The is var g pattern lets the probe return null while the list is empty, since Wait
            // stops on any non-null list, even an empty one.
            var groups = Wait(() => Rows(root.Flyout).Cast<SideMenuGroup>().ToList() is var g && g.Count > 0 ? g : null);

            Assert.Equal(new[] { "Two Wheeler", "Three Wheeler" }, groups.Select(g => g.ModelType));
            Assert.Equal(new[] { "Roadster 150", "Roadster 200" }, groups[0].Select(m => m.ModelName));
            var items = OpenModel("Cargo Three");
            Assert.Equal("Cargo Three", items.Title);
            // Opening a model is expected to close the flyout that OpenModel presented.
            Assert.False(root.IsPresented);
            Assert.Equal(new[] { "Brake Pad Set" }, Rows(items).Cast<SaleOrderModel>().Select(i => i.PartName));
        }

        [Fact]
        public void ItemListFiltersSearchesAndAddsToTheCart()
        {
            // NewUser wipes and starts the app itself, and StartSignedIn wipes again, so the
            // signed-in run has an empty local folder while the registered user stays on the
            // portal, which is started once per process.
            StartSignedIn(NewUser(), "secret1");
            var items = OpenModel("Roadster 150");
            // This local function hides Phone.Shown inside the test, which is why later lines
            // write Phone.Shown in full.
            IEnumerable<string> Shown() => Rows(items).Cast<SaleOrderModel>().Select(i => i.PartNo);
            Assert.Equal(4, Shown().Count());

            var subCategories = Named<Picker>(items, "SubCategoryValueLabel");
            // Waits for the full sub-category list of four before a category is picked, so the
            // narrowed list checked below is not confused with one still loading.
            Wait(() => subCategories.Items.Count == 4);
            Pick(Named<Picker>(items, "CategoryValueLabel"), "Brakes");
            Assert.Equal(new[] { "Brake Pads", "Brake Shoes" }, subCategories.Items);
            Wait(() => Shown().Count() == 2);
            Pick(Named<Picker>(items, "SubCategoryValueLabel"), "Brake Shoes");
            Assert.Equal(new[] { "BRK-201" }, Wait(() => Shown().Count() == 1 ? Shown() : null));
            // Clearing sub-category and then category brings back all four rows.
            Tap(Named<View>(items, "SubCategoryClearButton"));
            Tap(Named<View>(items, "CategoryClearButton"));
            Wait(() => Shown().Count() == 4);
            Named<Entry>(items, "SearchBar").Text = "eng";
            Assert.Equal(new[] { "ENG-100", "ENG-101" }, Wait(() => Shown().Count() == 2 ? Shown() : null));

            AddRow(items, "Head Gasket");
            // AddRow already waited for the icon to change; this checks the file it changed to
            // after the first line.
            Assert.Equal("shoppingcart1", CartIcon(items));
            TapRow(Named<ListView>(items, "EntityListView"), Rows(items)[0]);
            Assert.IsType<ItemPage>(Wait(() => Phone.Shown as ItemPage));
            // The item page is shown modally, so it is closed with PopModalAsync rather than
            // PopAsync.
            items.Navigation.PopModalAsync();

            // The answer is queued before the command runs, so the action sheet that the second
            // toolbar item shows is answered with My Orders.
            Xamarin.Forms.Platform.Android.Screen.QueueActionSheetAnswer("My Orders");
            items.ToolbarItems[1].Command.Execute(null);
            Assert.IsType<MyOrdersPage>(Wait(() => Phone.Shown as MyOrdersPage));
            items.Navigation.PopAsync();
            // The first toolbar item opens the cart; CartIcon reads its icon from the same index.
            items.ToolbarItems[0].Command.Execute(null);
            var cart = Wait(() => Phone.Shown as MyCartPage);
            // Only Head Gasket is in the cart: opening and closing the item page added nothing.
            Assert.Equal(new[] { "Head Gasket" }, Rows(cart).Cast<SaleOrderModel>().Select(l => l.PartName));
        }

        [Fact]
        public void ItemPageShowsTheItemAndAddsOrUpdatesTheCartLine()
        {
            StartSignedIn(NewUser(), "secret1");
            var items = OpenModel("Roadster 150");
            // Choosing the row by part name keeps the tap independent of row order.
            TapRow(Named<ListView>(items, "EntityListView"), Rows(items).Cast<SaleOrderModel>().First(i => i.PartName == "Piston Kit"));
            var item = Wait(() => Shown as ItemPage);
            // Labels fill after the page shows; waiting until the model name appears makes sure
            // the first three labels hold their values.
            var labels = Wait(() => Descendants(item).OfType<Label>().Select(l => l.Text).ToList() is var t && t.Contains("Roadster 150") ? t : null);
            Assert.Equal(new[] { "ENG-100", "Piston Kit", "Roadster 150" }, labels.Take(3));
            // Single throws while no image is found, and Wait catches that until its ten seconds
            // end.
            Assert.IsType<StreamImageSource>(Wait(() => Descendants(item).OfType<Image>().Single().Source));

            var qty = Entries(item).Single();
            // A quantity of 0 is refused with an alert, and the item page stays open.
            qty.Text = "0";
            Assert.Equal("Please select the qty you want to add to cart.", AlertAfter(Named<Button>(item, "SubmitButton").SendClicked));
            qty.Text = "3";
            Named<Button>(item, "SubmitButton").SendClicked();
            // A valid quantity saves the line, closes the item page and returns to the item list.
            Wait(() => Shown == items);

            items.ToolbarItems[0].Command.Execute(null);
            var cart = Wait(() => Shown as MyCartPage);
            // SingleOrDefault gives null until a saved line with an ID above zero is listed.
            var line = Wait(() => Rows(cart).Cast<SaleOrderModel>().SingleOrDefault(l => l.ID > 0));
            Assert.Equal(3, line.Qty);
            TapRow(Named<ListView>(cart, "EntityListView"), line);
            // Tapping a cart line reopens the item page with the stored quantity 3; submitting 5
            // is expected to update that line rather than add a second one.
            item = Wait(() => Shown as ItemPage);
            Assert.Equal("3", Entries(item).Single().Text);
            Entries(item).Single().Text = "5";
            Named<Button>(item, "SubmitButton").SendClicked();
            // Waits for the only line's quantity to move away from 3, then expects 5.
            Assert.Equal(5, Wait(() => Rows(cart).Cast<SaleOrderModel>().SingleOrDefault(l => l.Qty != 3)).Qty);
        }

        [Fact]
        public void CartPlacesTheOrderWithTheChosenDealerAndHomeShowsIt()
        {
            var email = NewUser();
            StartSignedIn(email, "secret1");
            var cart = (MyCartPage)OpenMenuItem("My Cart");
            var submit = Named<Button>(cart, "SubmitButton");
            // With an empty cart and no dealer chosen, both messages are joined by a newline in
            // this order.
            Assert.Equal("At least one order line is required." + Environment.NewLine + "Please select the delaer you want to raise order to.", AlertAfter(submit.SendClicked));
            cart.Navigation.PopAsync();
            var items = OpenModel("Roadster 150");
            AddRow(items, "Piston Kit");
            AddRow(items, "Head Gasket");
            AddRow(items, "Front Brake Pad");

            // After a new start the three added lines are expected back, so the cart is read from
            // the local database, not from the last start's memory.
            Start();
            cart = (MyCartPage)OpenMenuItem("My Cart");
            submit = Named<Button>(cart, "SubmitButton");
            var lines = Rows(cart).Cast<SaleOrderModel>().ToList();
            Assert.Equal(3, lines.Count);
            // Toggling the switch of the second row marks it and shows the delete layout; deleting
            // leaves Parts: 2.
            Descendants(RowView(Named<ListView>(cart, "EntityListView"), 1)).OfType<Switch>().Single().IsToggled = true;
            Assert.True(Named<View>(cart, "DeleteLayout").IsVisible);
            Named<Button>(cart, "DeleteButton").SendClicked();
            Wait(() => Descendants(cart).OfType<Label>().Any(l => l.Text == "Parts: 2"));
            Assert.Equal("Please select the delaer you want to raise order to.", AlertAfter(submit.SendClicked));
            Pick(Named<Picker>(cart, "DealerNamePicker"), "Central Spares");
            Assert.Contains("4 Market Street, Pune", Descendants(cart).OfType<Label>().Select(l => l.Text));
            // Choosing the dealer is expected to set CompanyId 2 on every cart line.
            Wait(() => Rows(cart).Cast<SaleOrderModel>().All(l => l.CompanyId == 2));

            var placed = AlertAfter(submit.SendClicked);
            // The order number is the message's last word, which the split on spaces below takes
            // out.
            Assert.StartsWith("Order was placed successfully." + Environment.NewLine + "Your order No is: SO-", placed);
            var home = Wait(() => Shown as HomePage);
            // Placing the order empties the cart, and the home page lists just the new order with
            // its two items.
            Assert.Empty(Rows(cart));
            var order = Wait(() => Descendants(home).OfType<ListView>().First().ItemsSource?.Cast<OrderDetail>().SingleOrDefault());
            Assert.Equal(placed.Split(' ').Last(), order.OrderID);
            Assert.Equal("Central Spares", order.Name);
            Assert.Equal(2, order.ItemCount);
        }

        [Fact]
        public void HomeAndCartStayUsableWhenThePortalRefusesTheStoredSignIn()
        {
            StartSignedIn(NewUser(), "secret1");
            AddRow(OpenModel("Roadster 150"), "Piston Kit");
            // Replaces the stored token and drops the cached orders, so the next start has to ask
            // the portal and is refused.
            var database = new GlobalObritiaDatabase();
            var signIn = database.GetRows<AuthenticationModel>().Single();
            signIn.AuthenticationToken = "expired";
            database.UpdateRow(signIn);
            database.DeleteCache("MYORDERS-" + signIn.UserID);

            Start();
            var refused = "Something went wrong." + Environment.NewLine + "Authentication token is missing or unknown.";
            // The refusal on start shows as one alert; opening the cart is expected to add a
            // second with the same text.
            Assert.Equal(refused, Wait(() => Alerts.LastOrDefault()?.Message));
            var cart = (MyCartPage)OpenMenuItem("My Cart");
            Assert.Equal(new[] { refused, refused }, Wait(() => Alerts.Count == 2 ? Alerts.Select(a => a.Message).ToList() : null));
            // With the portal refusing, the dealer picker stays empty, so submitting reports the
            // missing dealer.
            Assert.Empty(Named<Picker>(cart, "DealerNamePicker").Items);
            Assert.Equal("Please select the delaer you want to raise order to.", AlertAfter(Named<Button>(cart, "SubmitButton").SendClicked));
            // Deletes through the cell's Delete context action, activated the way its long-press
            // menu would.
            var cell = (ViewCell)((ITemplatedItemsView<Cell>)Named<ListView>(cart, "EntityListView")).TemplatedItems[0];
            ((IMenuItemController)cell.ContextActions.Single(a => a.Text == "Delete")).Activate();
            Wait(() => Rows(cart).Count == 0);
        }

        [Fact]
        public void MyOrdersOpensAnOrderWithItsLinesTotalsAndDealer()
        {
            StartSignedIn();
            var orders = (MyOrdersPage)OpenMenuItem("My Orders");
            // My Orders rows are JsonModel objects, read by field name through Text.
            var order = Wait(() => Rows(orders).FirstOrDefault(o => Text(o, "OrderID") == "SO-00001"));
            TapRow(Named<ListView>(orders, "EntityListView"), order);

            var lines = Wait(() => Shown as SalesOrderPage);
            Assert.Equal(new[] { "Piston Kit", "Front Brake Pad" }, Wait(() => Rows(lines).Count == 2 ? Rows(lines).Select(l => Text(l, "PartName")) : null));
            // t[0] != null waits until the first label has been filled.
            var labels = Wait(() => Descendants(lines).OfType<Label>().Select(l => l.Text).ToList() is var t && t[0] != null ? t : null);
            Assert.Equal(new[] { "Central Spares", "4 Market Street, Pune", "Parts: 2", "Qty: 6" }, labels);
        }

        [Fact]
        public void NearbyDealersListsTheDealersWithTheirAddresses()
        {
            StartSignedIn();
            var dealers = (NearByDealersPage)OpenMenuItem("Nearby Dealers");
            var rows = Wait(() => Descendants(dealers).OfType<ListView>().Single().ItemsSource?.Cast<object>().ToList());

            // Dealers are expected in portal order, each shown as name and address.
            Assert.Equal(new[] { "Northside Motors: 12 Ring Road, Pune", "Central Spares: 4 Market Street, Pune" }, rows.Select(r => Text(r, "NAME") + ": " + Text(r, "ADDRESS")));
        }

        [Fact]
        public async Task ItemListOpensTheGenericPagesOfAMenuItem()
        {
            StartSignedIn();
            var items = OpenModel("Roadster 150");

            // Generic pages are opened from a menu item description; the test checks only the page
            // type and its content.
            await items.NavigateAsync(new NavigationMenuItem { Title = "Categories", PageType = PageType.Entities, RequestData = "EntityType : 5025, ViewID:'1000166'" });
            var list = Wait(() => Shown as EntityListPage);
            Assert.Equal(new[] { "Engine", "Brakes" }, Wait(() => Descendants(list).OfType<ListView>().Single().ItemsSource.Cast<object>().ToList() is var r && r.Count > 0 ? r : null).Select(r => Text(r, "Name")));

            await items.NavigateAsync(new NavigationMenuItem { Title = "Part", PageType = PageType.Entity, RequestData = "EntityType : 102, EntityID : 101" });
            var part = Wait(() => Shown as EntityPage);
            Assert.Equal("Part", part.Title);
            Assert.Contains("Head Gasket", Wait(() => Descendants(part).OfType<Label>().Single().Text));
        }

        /// <summary>
        /// Returns an empty list when ItemsSource is null, so callers can test Count without a null
        /// check.
        /// </summary>
        static List<object> Rows(Page page, string listName = "EntityListView")
        {
            return Named<ListView>(page, listName).ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        }

        static string Text(object row, string name)
        {
            // The cast throws for rows that are not JsonModel, such as SaleOrderModel.
            return ((JsonModel)row).Value<string>(name);
        }

        /// <summary>
        /// The user opens a vehicle model from the side menu; returns its item list once loaded.
        /// </summary>
        static ItemListPage OpenModel(string modelName)
        {
            var root = (RootPageMaster)Xamarin.Forms.Platform.Android.Screen.Application.MainPage;
            var menu = (MenuPage)root.Flyout;
            // Presents the flyout as a user would before tapping a model in it.
            root.IsPresented = true;
            var groups = Wait(() => Rows(menu).Cast<SideMenuGroup>().ToList() is var g && g.Count > 0 ? g : null);
            var group = groups.First(g => g.Any(m => m.ModelName == modelName));
            Wait(() =>
            {
                // Grouped lists take a group index and an index inside the group: Roadster 150 is
                // first in the Two Wheeler group, so the tap is (0, 0). Returning true makes Wait
                // repeat the tap only while it throws.
                Named<ListView>(menu, "EntityListView").NotifyRowTapped(groups.IndexOf(group), group.FindIndex(m => m.ModelName == modelName), null);
                return true;
            });
            var items = Wait(() => Shown as ItemListPage);
            // The list page can show before its rows load; waiting here lets callers read rows at
            // once.
            Wait(() => Rows(items).Count > 0);
            return items;
        }

        static View RowView(ListView listView, int index)
        {
            // TemplatedItems gives the cell for a row index; the cast holds only for lists built
            // from view cells.
            return ((ViewCell)((ITemplatedItemsView<Cell>)listView).TemplatedItems[index]).View;
        }

        static string CartIcon(ItemListPage items)
        {
            // The cart icon is a file source, and its file name changes with the cart's state.
            return ((FileImageSource)items.ToolbarItems[0].IconImageSource).File;
        }

        /// <summary>
        /// The user taps a row's add button on the item list, and sees the cart icon change.
        /// </summary>
        static void AddRow(ItemListPage items, string partName)
        {
            var icon = CartIcon(items);
            // FindIndex returns -1 for a missing part, and RowView then fails on that index.
            var index = Rows(items).FindIndex(r => ((SaleOrderModel)r).PartName == partName);
            Descendants(RowView(Named<ListView>(items, "EntityListView"), index)).OfType<Button>().Single().SendClicked();
            // Waiting for the icon change makes sure the line was stored before the next step
            // reads the cart.
            Wait(() => CartIcon(items) != icon);
        }
    }
}
