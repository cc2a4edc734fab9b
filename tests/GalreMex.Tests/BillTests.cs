using System;
using System.IO;
using System.Linq;
using GalreMex.Models;
using GalreMex.Repo;
using Xunit;

namespace GalreMex.Tests
{
    public class BillTests : AppTest
    {
        [Fact]
        public void Mark_paid_on_a_person_a_group_and_a_bill_redraws_them_paid()
        {
            var usd = Type("USD");
            var alice = Person("Alice");
            var food = Group(alice, "food");
            Bill(food, "bread", 10, usd);
            Bill(food, "milk", 5, usd);
            var rent = Group(alice, "rent");
            var flat = Bill(rent, "flat", 300, usd);
            var bob = Person("Bob");
            var bobsBill = Bill(Group(bob, "loan"), "cash", 50, usd);
            Start();

            Until("\"Open group bills: 1\"");
            Do("hold txtFirst 1", "tap bMoneyType");
            Confirm();
            Gone("\"Open group bills: 1\"");
            Assert.True(new BillRepo().Read(bob.Id, bobsBill.Id, bobsBill.fk_billGroup_bill_id).Result.IsPaied);

            Do("tap txtFirst 2");
            Until("\"Open bills: 2,");
            Do("hold txtFirst 2", "tap bMoneyType");
            Confirm();
            Until("\"Open bills: 0,");
            Assert.Equal(new[] { "rent" }, new BillGoupRepo().GetOpenBillGroup(alice.Id).Result.Select(g => g.Title));

            Do("tap txtFirst 1");
            Until("tvMainTit TextView \"rent\"");
            Assert.Contains("background #20B2AA", Until("\"flat\""));
            Do("hold txtFirst 1", "tap bMoneyType");
            Confirm();
            Assert.Contains("background #FFFFFF", Until("\"300.00 USD x 1 = 300.00 USD (Paied)\""));
            Assert.True(new BillRepo().Read(alice.Id, flat.Id, rent.Id).Result.IsPaied);
        }

        [Fact]
        public void Groups_of_a_person_add_edit_delete_and_back()
        {
            var alice = Person("Alice");
            Start();
            Until("\"Alice\"");

            Do("tap txtFirst 1");
            Until("edt_customerName TextView \"Alice\"");
            Do("tap textAction5");
            Assert.Contains("dialog:", Fill(("etname", "ab")));
            Do("wait 700");
            Fill(("etname", "food"));
            Assert.Contains($"\"Open bills: 0, on {DateTime.Now:yy/MM/dd}", Until("txtFirst TextView \"food\""));
            Do("hold txtFirst 1", "tap bPeople");
            Fill(("etname", "meals"));
            Until("\"meals\"");
            var group = new BillGoupRepo().ReadAll(alice.Id).Result.Single();
            Assert.Equal("meals", group.Title);
            Select("textAction2", 1);
            Do("tap textAction5");
            Fill(("etname", "trip"));
            Until("\"trip\"");
            Do("hold txtFirst 1", "tap bMoneyValue");
            Until("Are you sure?");
            Do("tap bcancel", "wait 700", "tap textAction4");
            Confirm();
            Gone("\"meals\"");
            Do("wait 700", "tap textAction2", "wait 300", "hold txtFirst 1", "tap bMoneyValue");
            Confirm();
            Gone("\"trip\"");
            Assert.False(Directory.Exists(Path.Combine(Db, alice.Id.ToString(), group.Id.ToString())));

            Do("back");
            Until("activity: Main\n");
        }

        [Fact]
        public void Bills_of_a_group_add_edit_delete_coloured_by_debt_and_paid()
        {
            var alice = Person("Alice");
            var food = Group(alice, "food");
            void OpenFood()
            {
                Until("\"Alice\"");
                Do("tap txtFirst 1");
                Until("\"food\"");
                Do("tap txtFirst 1");
                Until("tvMainTit TextView \"food\"");
            }
            Start();
            OpenFood();
            Do("tap tvAdd");
            Until("Please first add Money Type!");
            Do("tap btok");
            Menu("tvMenu", "bMoneyType");
            Until("activity: MoneyTypeActivity");
            Do("tap tvAdd");
            Fill(("etname", "USD"));
            Until("\"USD\"");
            Menu("tvMenu", "bPeople");
            OpenFood();

            Do("tap tvAdd");
            Until("dialog:");
            Do("type etname bread", "type etCount 2", "type etPrise 100", "type etDiscount 10");
            Assert.Contains("tvResult TextView \"100.00 USD x 2 (-10%) = 180.00 USD\"", Screen());
            Do("tap bDiscType");
            Assert.Contains("tvResult TextView \"100.00 USD x 2 (-10USD) = 190.00 USD\"", Screen());
            Do("tap bDiscType");
            Assert.Contains("dialog:", Fill(("etname", "br")));
            Do("wait 700");
            Assert.Contains("dialog:", Fill(("etname", "bread"), ("etBillDate", "31.02.2026")));
            Do("wait 700");
            Fill(("etBillDate", "01.12.2026"));
            Assert.Contains("background #20B2AA", Until("\"100.00 USD x 2 (-10%) = 180.00 USD\""));
            Do("tap tvAdd");
            Until("dialog:");
            Do("tap bDiscType", "tap chIsdebit");
            Fill(("etname", "loan"), ("etPrise", "50"), ("etDiscount", "5"));
            Assert.Contains("background #CD5C5C", Until("\"50.00 USD x 1 (-5USD) = -45.00 USD\""));

            Do("tap txtFirst 2");
            Until("dialog:");
            Do("tap chIspaid");
            Assert.Contains($"etPaiedDate EditText \"{DateTime.Now:dd.MM.yyyy}\"", Screen());
            Fill();
            Assert.Contains("background #FFFFFF", Until("\"100.00 USD x 2 (-10%) = 180.00 USD (Paied)\""));
            Do("hold txtFirst 1", "tap bPeople");
            Fill(("etname", "credit"));
            Until("\"credit\"");
            var bills = new BillRepo().ReadAll(alice.Id, food.Id).Result;
            Assert.Equal(new[] { "credit", "bread" }, bills.Select(b => b.Title));
            Assert.Equal(new DateTime(2026, 12, 1), bills[1].CreationTime);
            Select("tvSel", 1);
            Do("tap tvAdd");
            Fill(("etname", "tea"), ("etPrise", "3"));
            Until("\"tea\"");
            Do("hold txtFirst 1", "tap bMoneyValue");
            Until("Are you sure?");
            Do("tap bcancel", "wait 700", "tap tvDel");
            Confirm();
            Gone("\"credit\"");
            Do("wait 700", "tap tvSel", "wait 300", "hold txtFirst 1", "tap bMoneyValue");
            Confirm();
            Gone("\"tea\"");
            Assert.Equal("bread", new BillRepo().ReadAll(alice.Id, food.Id).Result.Single().Title);

            Do("back");
            Until("activity: GroupBillActivity");
        }

        [Fact]
        public void The_bill_dialog_steps_through_every_money_type_and_stays_open_on_a_part_of_a_price()
        {
            var usd = Type("USD");
            Type("EUR");
            new MoneyTypeRepo().Edit(usd).Wait();
            Group(Person("Alice"), "food");
            Start();
            Until("\"Alice\"");
            Do("tap txtFirst 1");
            Until("\"food\"");
            Do("tap txtFirst 1");
            Until("tvMainTit TextView \"food\"");

            Do("tap tvAdd");
            Assert.Contains("bTPrice Button \"USD\"", Until("dialog:"));
            Do("tap bTPrice");
            Assert.Contains("bTPrice Button \"EUR\"", Screen());
            Do("type etPrise .");
            Assert.Contains("tvResult TextView \"0.00 EUR x 1 = 0.00 EUR\"", Screen());
            Assert.Contains("dialog:", Fill(("etname", "bread")));
            Do("tap bcancel");
        }
    }
}
