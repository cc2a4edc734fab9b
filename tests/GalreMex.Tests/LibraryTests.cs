using System.IO;
using System.Linq;
using GalreMex.Models;
using GalreMex.Repo;
using Xunit;

namespace GalreMex.Tests
{
    /// <summary>The data library's rules that the lists rest on, through its own classes on a temporary DBPath.</summary>
    public class LibraryTests : DataFolder
    {
        public LibraryTests() { SharedConstProp.DBPath = Path.Combine(Folder, "DB"); }

        [Theory]
        [InlineData(DiscountType.Percent, false, false, "100.00 USD x 2 (-10%) = 180.00 USD")]
        [InlineData(DiscountType.Cash, false, false, "100.00 USD x 2 (-10USD) = 190.00 USD")]
        [InlineData(DiscountType.Percent, true, false, "100.00 USD x 2 (-10%) = -180.00 USD")]
        [InlineData(DiscountType.Cash, true, false, "100.00 USD x 2 (-10USD) = -190.00 USD")]
        [InlineData(DiscountType.Cash, false, true, "100.00 USD x 2 (-10USD) = 190.00 USD (Paied)")]
        public void A_bill_gives_its_final_price_and_subtitle(DiscountType type, bool debt, bool paid, string subtitle)
        {
            var usd = new MoneyTypeRepo().Add(new MoneyType { Name = "USD" }).Result;
            var bill = new Bill { Price = 100, Count = 2, Discount = 10, DiscountType = type, IsDebt = debt, IsPaied = paid, fk_moneyType_bill_id = usd.Id };

            Assert.Equal(subtitle, bill.GetSubTitle(new MoneyTypeRepo()));
            Assert.Equal(double.Parse(subtitle.Split(" = ")[1].Split(' ')[0]), bill.GetFinalPrice());
        }

        [Fact]
        public void Open_groups_and_open_bills_count_only_what_has_an_unpaid_bill()
        {
            var person = new PersonRepo().Add(new Person { Name = "Alice" }).Result;
            var groups = new BillGoupRepo();
            var open = groups.Add(new BillGroup { Title = "open", fk_person_billGroup_id = person.Id }).Result;
            var paid = groups.Add(new BillGroup { Title = "paid", fk_person_billGroup_id = person.Id }).Result;
            groups.Add(new BillGroup { Title = "empty", fk_person_billGroup_id = person.Id }).Wait();
            var bills = new BillRepo();
            foreach (var (group, isPaid) in new[] { (open, false), (open, true), (open, false), (paid, true) })
                bills.Add(new Bill { Title = "b", IsPaied = isPaid, fk_person_bill_id = person.Id, fk_billGroup_bill_id = group.Id }).Wait();

            Assert.Equal(new[] { "open" }, groups.GetOpenBillGroup(person.Id).Result.Select(g => g.Title));
            Assert.Equal(1, new PersonRepo().Read(person.Id).Result.Bills);
            Assert.Equal(2, bills.GetOpenBillGroup(person.Id, open.Id).Result.Count);
            Assert.Empty(bills.GetOpenBillGroup(person.Id, paid.Id).Result);
            Assert.Empty(groups.GetOpenBillGroup(99).Result);
            Assert.Empty(bills.GetOpenBillGroup(person.Id, 99).Result);
        }

        [Fact]
        public void Deleting_a_person_removes_the_persons_groups_and_bills()
        {
            var people = new PersonRepo();
            var alice = people.Add(new Person { Name = "Alice" }).Result;
            var bob = people.Add(new Person { Name = "Bob" }).Result;
            var group = new BillGoupRepo().Add(new BillGroup { Title = "food", fk_person_billGroup_id = alice.Id }).Result;
            new BillRepo().Add(new Bill { Title = "bread", fk_person_bill_id = alice.Id, fk_billGroup_bill_id = group.Id }).Wait();

            Assert.True(people.Delete(alice.Id).Result);

            Assert.False(Directory.Exists(Path.Combine(SharedConstProp.DBPath, alice.Id.ToString())));
            Assert.Equal(new[] { "Bob" }, people.ReadAll().Result.Select(p => p.Name));
        }
    }
}
