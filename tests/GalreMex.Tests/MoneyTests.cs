using System.Globalization;
using System.Linq;
using Android.App;
using GalreMex.Models;
using GalreMex.Repo;
using Xunit;

namespace GalreMex.Tests
{
    public class MoneyTests : AppTest
    {
        [Fact]
        public void Money_types_add_once_edit_and_delete()
        {
            Start();
            Menu("textAction3", "bMoneyType");
            Until("activity: MoneyTypeActivity");
            Do("tap tvAdd");
            Fill(("etname", "USD"));
            Until("\"USD\"");
            Do("tap tvAdd");
            Fill(("etname", "EUR"));
            Until("\"EUR\"");
            Do("tap tvAdd");
            Fill(("etname", "USD"));
            Until("There is same type with the name: USD");
            Do("tap btok", "tap txtFirst 2");
            Fill(("etname", "Dollar"));

            var screen = Until("\"Dollar\"");
            Assert.Equal(2, screen.Split("txtFirst").Length - 1);
            Assert.DoesNotContain("\"USD\"", screen);
            Select("tvSel", 2);
            Do("tap tvAdd");
            Fill(("etname", "GBP"));
            Until("\"GBP\"");
            Do("hold txtFirst 1", "tap bMoneyValue");
            Until("Are you sure?");
            Do("tap bcancel", "wait 700", "tap tvDel");
            Confirm();
            Gone("\"Dollar\"");
            Do("wait 700", "tap tvSel", "wait 300", "hold txtFirst 2", "tap bMoneyValue");
            Confirm();
            Gone("\"EUR\"");
            Assert.Equal(new[] { "GBP" }, new MoneyTypeRepo().ReadAll().Result.Select(t => t.Name));
        }

        [Fact]
        public void Money_values_need_two_types_take_a_pair_once_and_edit_only_the_rate()
        {
            var usd = Type("USD");
            Start();
            Menu("textAction3", "bMoneyValue");
            Until("activity: MoneyValueActivity");
            Do("tap tvAdd");
            Until("Please first add Money Type!");
            Do("tap btok");
            Menu("tvMenu", "bMoneyType");
            Until("\"USD\"");
            Do("tap tvAdd");
            Fill(("etname", "EUR"));
            Until("\"EUR\"");
            Do("tap tvAdd");
            Fill(("etname", "IRR"));
            Until("\"IRR\"");
            Menu("tvMenu", "bMoneyValue");
            Until("activity: MoneyValueActivity");

            Do("tap tvAdd");
            Assert.Contains("bsexTo Button \"EUR\"", Until("bsex Button \"IRR\""));
            Do("tap bsexTo", "tap bsex", "type etname 0.9");
            Assert.Contains("tvResult TextView \"1 EUR =>  0.90 USD\"", Screen());
            Do("tap bok");
            Until("txtFirst TextView \"EUR => USD\"");
            Do("tap tvAdd");
            Until("dialog:");
            Do("tap bsex");
            Assert.Contains("bsex Button \"USD\"\n      bsexTo Button \"EUR\"", Screen());
            Fill(("etname", "1.1"));
            Until("Some error occurd!");
            Do("tap btok", "tap txtFirst 1");
            Assert.Contains("bsex Button \"EUR\" disabled", Until("dialog:"));
            Do("type etname .");
            Assert.Contains("tvResult TextView \"1 EUR => 0 USD\"", Screen());
            Assert.Contains("dialog:", Fill());
            Fill(("etname", "0.95"));

            var screen = Until("txtSecond TextView \"0.95 USD\"");
            Assert.Equal(1, screen.Split("txtFirst").Length - 1);
            var rate = new MoneyPriceRepo().ReadAll().Result.Single();
            Assert.Equal((0.95, usd.Id), (rate.Price, rate.fk_to_moneyType_moneyPrice_id));
            Select("tvSel", 1);
            Do("tap tvAdd");
            Fill(("etname", "5"));
            Until("txtFirst TextView \"IRR => EUR\"");
            Do("hold txtFirst 1", "tap bMoneyValue");
            Until("Are you sure?");
            Do("tap bcancel", "wait 700", "tap tvDel");
            Confirm();
            Gone("\"EUR => USD\"");
            Do("wait 700", "tap tvSel", "wait 300", "hold txtFirst 1", "tap bMoneyValue");
            Confirm();
            Gone("\"IRR => EUR\"");
            Assert.Empty(new MoneyPriceRepo().ReadAll().Result);
        }

        [Fact]
        public void A_rate_edited_on_a_phone_with_comma_decimals_keeps_its_value()
        {
            var usd = Type("USD");
            var eur = Type("EUR");
            new MoneyPriceRepo().Add(new MoneyPrice { fk_from_moneyType_moneyPrice_id = eur.Id, fk_to_moneyType_moneyPrice_id = usd.Id, Price = 0.95 }).Wait();
            Host.Run(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"));
            Start();
            Menu("textAction3", "bMoneyValue");
            Until("txtSecond TextView \"0,95 USD\"");

            Do("tap txtFirst 1");
            Assert.Contains("tvResult TextView \"1 EUR => 0,95 USD\"", Until("dialog:"));
            Do("tap bok", "wait 1000");
            Assert.Equal(0.95, new MoneyPriceRepo().ReadAll().Result.Single().Price);
        }
    }
}
