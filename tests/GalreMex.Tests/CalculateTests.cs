using System;
using System.Collections.Generic;
using Android.App;
using GalreMex.droid.Lib;
using GalreMex.droid.Lib.BillWords;
using GalreMex.Models;
using GalreMex.Repo;
using Xunit;

namespace GalreMex.Tests
{
    public class CalculateTests : AppTest
    {
        /// <summary>Alice (Ms.): food 180 USD and trip 40 EUR paid; Bob: rent 300 USD; a rate stored EUR => USD.</summary>
        void People()
        {
            var usd = Type("USD");
            var eur = Type("EUR");
            new MoneyPriceRepo().Add(new MoneyPrice { fk_from_moneyType_moneyPrice_id = eur.Id, fk_to_moneyType_moneyPrice_id = usd.Id, Price = 2 }).Wait();
            var alice = Person("Alice", Sex.Woman);
            var bread = Bill(Group(alice, "food"), "bread", 100, usd);
            bread.Count = 2;
            bread.Discount = 10;
            new BillRepo().Edit(bread).Wait();
            Bill(Group(alice, "trip"), "hotel", 40, eur, paid: true);
            Bill(Group(Person("Bob"), "rent"), "flat", 300, usd);
            Start();
            Until("\"Alice\"");
            Do("tap textAction2");
            Until("checkBox CheckBox\n");
            Do("wait 300", "tap txtFirst 1", "tap txtFirst 2");
            Until("textAction1 TextView \"\uf1ec\"\n");
            Do("tap textAction1");
            Until("dialog:");
        }

        [Fact]
        public void Calculate_as_text_sums_each_person_and_group_in_the_final_type_and_copies_it()
        {
            People();
            Do("tap chSex", "tap chPaid", "tap bok");
            Until("tvmeesage");
            Do("tap bcancel");

            var text = Until("toast: Text just copied!");
            Assert.Contains("tvmeesage TextView \"GalreMex\\n", text);
            Assert.Contains(string.Join(Environment.NewLine,
                "1- Bill Mr. Bob", "Bill's Count: 1", "", "- Name: rent", "----------------", "1.1- flat:", "300.00 USD x 1 = 300.00 USD",
                "-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-", "Total Price rent: 300 USD => 150.00 EUR"), Host.Clip.Text);
            Assert.Contains("2.1- hotel:\n40.00 EUR x 1 = 40.00 EUR (Paid)", Host.Clip.Text.Replace(Environment.NewLine, "\n"));
            Assert.DoesNotContain("Total Price Bob", Host.Clip.Text);
            Assert.Contains("Total Price Alice: 40 EUR , 180 USD => 90.00 EUR ,  ==> 130.00 EUR", Host.Clip.Text);
            Assert.EndsWith(string.Join(Environment.NewLine,
                "Total Price Bill: 480 USD => 240.00 EUR , 40 EUR ,  ==> 280.00 EUR", "Paid: 40 EUR", "Remaining: 480 USD => 240.00 EUR"), Host.Clip.Text);
        }

        [Fact]
        public void Calculate_as_a_page_shows_the_html_bill_while_the_service_notifies_and_prints_it()
        {
            People();
            Do("tap bPdfRes");

            var page = Until("webview: ");
            Assert.Contains("notification: GalreMex is running!", page);
            Assert.Contains("<th colspan=\"6\">1- Bob</th>", page);
            Assert.Contains("<td>bread</td><td>100.00USD</td><td>2</td><td>-10%</td><td>180.00USD</td>", page);
            Assert.Contains("<td colspan=\"4\" style=\"color: green\">90.00EUR</td>", page);
            Assert.Contains("<td>2</td><td>Alice</td><td>90.00EUR</td></tr>\n  <tr><td colspan=\"2\">Total Price</td><td style=\"color: green\">240.00EUR</td>", page);
            Assert.DoesNotContain("hotel", page);
            Assert.DoesNotContain("@", page);
            Do("tap printbtn");
            Assert.Contains($"print: MyPrintJob bill-{DateTime.Now:dd.MM.yyyy}.", Screen());
            Do("back");
            Assert.Contains("notification: \n", Until("activity: Main\n"));

            Until("\"Alice\"");
            Select("textAction2", 2);
            Do("tap textAction1");
            Until("dialog:");
            Do("tap chPaid", "tap bPdfRes");
            page = Until("webview: ");
            Assert.Contains("<td>hotel</td><td>40.00EUR</td><td>1</td><td>0</td><td>40.00EUR</td>", page);
            Assert.Contains(">130.00EUR</td>", page);
            Do("back");
            Until("activity: Main\n");
        }

        [Theory]
        [InlineData(1, 2, 0.5, 50)]
        [InlineData(2, 1, 2, 50)]
        [InlineData(3, 1, 2, 0)]
        public void A_total_converts_through_the_rate_stored_either_way_round_else_to_nothing(int from, int to, double rate, double total)
        {
            ConstProps.moneyPrices = new List<MoneyPrice> { new MoneyPrice { fk_from_moneyType_moneyPrice_id = from, fk_to_moneyType_moneyPrice_id = to, Price = rate } };

            Assert.Equal(total, ConstProps.GetConvertPrise(100, 1, 2));
        }

        [Fact]
        public void A_bill_whose_money_type_was_deleted_is_still_summed_as_text_and_as_a_page()
        {
            var usd = Type("USD");
            var eur = Type("EUR");
            var bills = new List<Bill> { Bill(Group(Person("Alice"), "food"), "bread", 10, eur) };
            new MoneyTypeRepo().Delete(eur.Id).Wait();
            ConstProps.moneyPrices = new List<MoneyPrice>();

            var text = MakeBill.Txt(bills, new PerBill(), false, false, false, usd, new PersonRepo(), new BillGoupRepo(), new MoneyTypeRepo()).Result;
            var page = MakeBill.Html(bills, new PerBill(), usd, new PersonRepo(), new BillGoupRepo(), new MoneyTypeRepo()).Result;

            Assert.Contains("جمع کل food: 10  => 0.00 USD", text);
            Assert.Contains("<td>bread</td><td>10.00</td><td>1</td><td>0</td><td>10.00</td>", page);
        }

        [Fact]
        public void A_persian_text_bill_has_persian_words_and_dates()
        {
            var rial = Type("IRR");
            var bill = Bill(Group(Person("Sara", Sex.Unknown), "food"), "nan", 100, rial);
            bill.CreationTime = new DateTime(2026, 12, 1);

            var text = MakeBill.Txt(new List<Bill> { bill }, new PerBill(), true, true, false, rial,
                new PersonRepo(), new BillGoupRepo(), new MoneyTypeRepo()).Result;

            Assert.Matches(@"تاریخ صدور: \d+/\d+/14\d\d", text);
            Assert.Contains("1- صورت حساب جناب Sara", text);
            Assert.Contains("1.1- nan (10/9/1405):", text);
            Assert.Contains("جمع کل food: 100 IRR", text);
        }
    }
}
