/*
 * Holds bill options as five boolean flags and a FinalType of MoneyType; the class has no logic of
 * its own.
 */
using GalreMex.Models;

namespace GalreMex.droid.Lib.BillWords
{
    public class CalculateDetail
    {
        public bool IsPDF { get; set; }
        public bool IsPersian { get; set; }
        public bool AddDate { get; set; }
        public bool AddSex { get; set; }
        public bool AddPaied { get; set; }
        public MoneyType FinalType { get; set; }
    }
}
