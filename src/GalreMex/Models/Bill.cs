using GalreMex.Repo;
using System;

namespace GalreMex.Models
{
    public class Bill
    {
        public int Id { get; set; } = 0;
        public int Count { get; set; } = 1;
        public string Title { get; set; } = null;
        public double Price { get; set; } = 0;
        public double Discount { get; set; } = 0;
        public bool IsDebt { get; set; }
        public bool IsPaied { get; set; }
        public DateTime PaiedTime { get; set; }

        public DateTime CreationTime { get; set; } = DateTime.Now;

        public DiscountType DiscountType { get; set; } = DiscountType.Percent;

        public int fk_billGroup_bill_id { get; set; } = 0;
        public int fk_person_bill_id { get; set; } = 0;
        public int fk_moneyType_bill_id { get; set; } = 0;

        public string GetSubTitle(MoneyTypeRepo mTypeRepo, string paiedText = "Paied")
        {
            var mType = mTypeRepo.Read(this.fk_moneyType_bill_id).Result;
            var discountTypeText = this.DiscountType == DiscountType.Cash ? mType?.Name : "%";
            var disPart = Discount == 0 ? "" : $" (-{Discount}{discountTypeText})";
            var paied = IsPaied ? $" ({paiedText})" : "";
            return $"{Price.ToString("N")} {mType?.Name} x {Count}{disPart} = {GetFinalPrice().ToString("N")} {mType?.Name}{paied}";
        }

        public double GetFinalPrice()
        {
            var price = Price;
            price *= Count;
            if (IsDebt) price *= -1;
            var dPrice = this.DiscountType == DiscountType.Cash ? (IsDebt ? -Discount : Discount) : price * (Discount / 100f);
            return price - dPrice;
        }
    }

    public enum DiscountType
    {
        Percent,
        Cash
    }
}
