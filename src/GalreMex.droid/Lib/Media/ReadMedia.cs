/*
 * Builds HTML strings from templates embedded in the assembly. Each Make method loads one template
 * and swaps its own @-prefixed placeholders for the given values. It then passes the result to
 * SetWords, which fills the remaining @Name placeholders from the words object.
 */
using GalreMex.droid.Lib.BillWords;
using GalreMex.Models;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GalreMex.droid.Lib.Media
{
    public class ReadMedia
    {
        public static string MakeBill(string billDetail, string createDate, IBillWords words)
        {
            var file = getFile("bill.html");
            file = file.Replace("@billDetail", billDetail);
            file = file.Replace("@createDate", createDate);
            return SetWords(file, words);

        }
        public static string MakeTotal(string detail, string allPrise, string color, IBillWords words)
        {
            var file = getFile("Total.html");
            file = file.Replace("@detai", detail);
            file = file.Replace("@allPrise", allPrise);
            file = file.Replace("@color", color);
            return SetWords(file, words);
        }
        public static string MakePerson(string personName, string color, string detail, string firstPrise, string allPrise, string allRows, string otherDetail, IBillWords words)
        {
            var file = getFile("Person.html");
            file = file.Replace("@personName", personName);
            file = file.Replace("@detai", detail);
            file = file.Replace("@firstPrise", firstPrise);
            file = file.Replace("@allPrise", allPrise);
            file = file.Replace("@color", color);
            file = file.Replace("@allRows", allRows);
            file = file.Replace("@otherDetail", otherDetail);
            return SetWords(file, words);
        }
        private static string SetWords(string file, IBillWords words)
        {
            var properties = words.GetType().GetProperties().Select(m => m.Name);
            foreach (var property in properties)
            {
                // Reads every public property of the runtime type, so each must hold a string or
                // null or the cast throws; a null value deletes the placeholder. Example: a
                // property Date holding "Fecha" turns "@Date:" into "Fecha:". Text inserted
                // earlier is scanned too.
                file = file.Replace("@" + property, (string)words.GetType().GetProperty(property).GetValue(words));
                
            }

            return file;
        }
        static string getFile(string name)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The resource name is the namespace path plus the file name, so "Total.html" becomes
            // "GalreMex.droid.Lib.Media.Total.html"; null is returned when no resource matches.
            var stream = assembly.GetManifestResourceStream($"GalreMex.droid.Lib.Media.{name}");
            if (stream == null)
                return null;
            stream.Position = 0;
            using (StreamReader sr = new StreamReader(stream))
            {
                // Blocks until the whole template is read, and disposing the reader also closes
                // the resource stream.
                return sr.ReadToEndAsync().Result;
            }
        }
    }
}
