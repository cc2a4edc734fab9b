/*
 * Supplies the English label set for IBillWords. Every member returns a constant string, and Type
 * returns "En" to tell this set apart from the Persian one in PerBill.
 */
using System;

namespace GalreMex.droid.Lib.BillWords
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly, unlike the
    /// public PerBill.
    /// </summary>
    class EnBill : IBillWords
    {
        public string Type => "En";

        public string AppName => "GalreMex";

        public string CreateDate => "Creation Date";

        /// <summary>
        /// The three divider strings (NewLine, EndPay, NewPart) match PerBill's exactly.
        /// </summary>
        public string NewLine => "-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-";

        public string EndPay => "=================================";

        public string NewPart => "----------------";

        public string Bill => "Bill";

        public string Man => "Mr.";

        public string Woman => "Ms.";

        public string Count => "Count";

        public string CountOfBills => "Bill's Count";

        public string Paid => "Paid";

        public string Date => "Date";

        public string PartName => "Name";
        /// <summary>
        /// Prise and EachPrise both return "Price" here, while PerBill gives them different words.
        /// </summary>
        public string Prise => "Price";

        public string EachPrise => "Price";

        public string TotalPrise => "Total Price";

        public string NextLine => "";

        public string NoSex => "";

        public string Rest => "Remaining";

        public string ProgramingGroup => "Sample Programming Group";

        public string Discount => "Discount";
    }
}
