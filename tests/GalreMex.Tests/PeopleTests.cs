using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using GalreMex.droid;
using GalreMex.droid.Lib;
using GalreMex.Models;
using GalreMex.Repo;
using Xunit;

namespace GalreMex.Tests
{
    public class PeopleTests : AppTest
    {
        [Fact]
        public void Start_shows_the_people_already_stored()
        {
            Person("Alice", Sex.Woman);

            var screen = Start();

            Assert.Contains("txtFirst TextView \"Alice\"", screen);
            Assert.Contains("txtSecond TextView \"Open group bills: 0\"", screen);
            Assert.IsType<AppService>(ConstProps.LastService);
            Assert.NotNull(ConstProps.font400);
            Assert.NotNull(ConstProps.font900);
        }

        [Fact]
        public void Add_a_person_checks_the_name_and_number_and_shows_the_picture_by_sex()
        {
            Start();
            Do("tap textAction5");
            Fill(("etname", "Al"), ("etnumber", "0912345678"));
            Do("wait 700");
            Assert.Contains("dialog:", Fill(("etname", "Alice"), ("etnumber", "09123")));
            Do("wait 700", "tap bsex");
            Fill(("etnumber", "0912345678"));
            Until("\"Alice\"");
            Do("tap textAction5");
            Fill(("etname", "Bob"), ("etnumber", "0987654321"));
            Until("\"Bob\"");
            Do("tap textAction5");
            Fill(("etname", "Bob"), ("etnumber", "0987654321"));

            var screen = Until("There is same person with the name: Bob");
            Assert.Contains("imgIns ImageView personBlue.png\n          - LinearLayout\n            txtFirst TextView \"Bob\"", screen);
            Assert.Contains("imgIns ImageView personRed.png\n          - LinearLayout\n            txtFirst TextView \"Alice\"", screen);
            Assert.Equal(new[] { "Bob", "Alice" }, new PersonRepo().ReadAll().Result.Select(p => p.Name));
        }

        [Fact]
        public void Edit_a_person()
        {
            var alice = Person("Alice");
            Start();
            Until("\"Alice\"");

            Do("hold txtFirst", "tap bPeople");
            Fill(("etname", "Alicia"));

            Assert.DoesNotContain("\"Alice\"", Until("txtFirst TextView \"Alicia\""));
            Assert.Equal("Alicia", new PersonRepo().Read(alice.Id).Result.Name);
        }

        [Fact]
        public void Delete_people_by_a_long_press_and_by_selection_after_the_confirm()
        {
            var alice = Person("Alice");
            Group(alice, "food");
            var bob = Person("Bob");
            var carol = Person("Carol");
            Start();
            Until("\"Alice\"");

            Select("textAction2", 1);
            Do("tap textAction5");
            Fill(("etname", "Dave"), ("etnumber", "0912345678"));
            Until("\"Dave\"");
            Do("hold txtFirst 4", "tap bMoneyValue");
            Until("Are you sure?");
            Do("tap bcancel", "wait 700", "tap textAction4");
            Confirm();
            Gone("\"Carol\"");
            Do("wait 700", "tap txtFirst 2");
            Until("background #228B22");
            // Selection off on a busy phone: the UI thread is slow to run what it is handed.
            Host.Run(() => { Do("tap textAction2"); Thread.Sleep(300); return 0; });
            Do("wait 500");
            Assert.DoesNotContain("background #228B22", Until("activity: Main\n"));
            Do("hold txtFirst 3", "tap bMoneyValue");
            Confirm();

            Gone("\"Alice\"");
            Until("\"Bob\"");
            Assert.False(Directory.Exists(Path.Combine(Db, alice.Id.ToString())));
            Assert.False(Directory.Exists(Path.Combine(Db, carol.Id.ToString())));
            Assert.True(Directory.Exists(Path.Combine(Db, bob.Id.ToString())));
        }

        [Fact]
        public void Menu_opens_each_list_with_the_current_one_disabled()
        {
            Start();
            Do("tap textAction3");
            Assert.Contains("bPeople Button \"People\" disabled", Until("dialog:"));
            Do("tap bMoneyType");
            Until("activity: MoneyTypeActivity");
            Do("tap tvMenu");
            Assert.Contains("bMoneyType Button \"Money Type\" disabled", Until("dialog:"));
            Do("tap bMoneyValue");
            Until("activity: MoneyValueActivity");
            Do("tap tvMenu");
            Assert.Contains("bMoneyValue Button \"Money Value\" disabled", Until("dialog:"));
            Do("tap bPeople");
            Until("activity: Main\n");
        }
    }
}
