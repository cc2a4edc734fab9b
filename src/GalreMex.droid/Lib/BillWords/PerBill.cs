/*
 * Supplies the Persian label set for IBillWords, with Type returning "Per". AppName and the three
 * divider strings are identical to EnBill's, so only the wording differs between the two sets.
 */
using System;

namespace GalreMex.droid.Lib.BillWords
{
    public class PerBill : IBillWords
    {
        /// <summary>
        /// Mixes Persian text with the same group name that EnBill uses.
        /// </summary>
        public string ProgramingGroup => "گروه برنامه نویسی Sample";

        public string Type => "Per";

        public string AppName => "GalreMex";

        public string CreateDate => "تاریخ صدور";

        public string NewLine => "-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-";

        public string EndPay => "=================================";

        public string NewPart => "----------------";

        public string Bill => "صورت حساب";

        public string Man => "آقای";

        public string Woman => "خانم";

        public string Count => "تعداد";

        public string CountOfBills => "تعداد خرید";

        public string Paid => "پرداخت شده";

        public string Date => "تاریخ";

        public string PartName => "نام دسته";
        public string Prise => "قیمت";

        /// <summary>
        /// EachPrise uses a different word from Prise here, whereas EnBill returns the same text
        /// for both.
        /// </summary>
        public string EachPrise => "فی";

        public string TotalPrise => "جمع کل";

        public string NextLine => "";

        public string NoSex => "جناب";

        public string Rest => "مانده";

        public string Discount => "تخفیف";
    }
}
