using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Android.App;
using Device;
using GalreMex.droid.Lib;
using GalreMex.Models;
using GalreMex.Repo;
using Xunit;

namespace GalreMex.Tests
{
    /// <summary>Drives the app on the stand-in phone as stubs/Device does, on a fresh data folder.</summary>
    public abstract class AppTest : DataFolder
    {
        protected AppTest()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            SharedConstProp.DBPath = Db;
            ConstProps.LastService = null;
            ThreadPool.SetMinThreads(16, 16);
            Host.Run(() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture);
        }

        protected string Db => Path.Combine(Folder, "DB");

        /// <summary>Starts the app from its launcher activity and waits for People.</summary>
        protected string Start()
        {
            Phone.Start();
            return Until("activity: Main\n");
        }

        protected void Do(params string[] commands)
        {
            foreach (var command in commands) Assert.Equal("", Phone.Do(command));
        }

        protected static string Screen() => Phone.Do("screen");

        /// <summary>The screen once it shows the text.</summary>
        protected string Until(string text) => Until(screen => screen.Contains(text), text);

        /// <summary>The screen once it no longer shows the text.</summary>
        protected string Gone(string text) => Until(screen => !screen.Contains(text), "no " + text);

        string Until(Func<string, bool> shown, string what)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var screen = Screen();
                if (shown(screen)) return screen;
                if (clock.ElapsedMilliseconds > 15000) Assert.Fail($"the screen never showed {what}:\n{screen}");
                Thread.Sleep(50);
            }
        }

        /// <summary>Taps through a dialog: waits for it, types each (id, text) pair, then taps OK.</summary>
        protected string Fill(params (string id, string text)[] fields)
        {
            Until("dialog:");
            foreach (var (id, text) in fields) Do($"type {id} {text}");
            Do("tap bok");
            return Screen();
        }

        /// <summary>Opens the menu from its action and chooses the item.</summary>
        protected void Menu(string action, string item)
        {
            Do("tap " + action);
            Until("dialog:");
            Do("tap " + item);
        }

        /// <summary>Turns selection on with its action and ticks the row.</summary>
        protected void Select(string action, int row)
        {
            Do("tap " + action);
            Until("checkBox CheckBox\n");
            Do("wait 300", "tap txtFirst " + row);
            Until("background #228B22");
        }

        /// <summary>Says yes to the "Are you sure?" dialog.</summary>
        protected void Confirm()
        {
            Until("Are you sure?");
            Do("tap bok");
        }

        protected static Person Person(string name, Sex sex = Sex.Man) =>
            new PersonRepo().Add(new Person { Name = name, Number = "0912345678", Sex = sex }).Result;

        protected static BillGroup Group(Person person, string title) =>
            new BillGoupRepo().Add(new BillGroup { Title = title, fk_person_billGroup_id = person.Id }).Result;

        protected static Bill Bill(BillGroup group, string title, double price, MoneyType type = null, bool paid = false) =>
            new BillRepo().Add(new Bill
            {
                Title = title, Price = price, IsPaied = paid, fk_moneyType_bill_id = type?.Id ?? 0,
                fk_person_bill_id = group.fk_person_billGroup_id, fk_billGroup_bill_id = group.Id,
            }).Result;

        protected static MoneyType Type(string name) => new MoneyTypeRepo().Add(new MoneyType { Name = name }).Result;
    }
}
