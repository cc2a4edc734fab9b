namespace GalreMex.Models
{
    public class MoneyPrice
    {
        public int Id { get; set; } = 0;
        public double Price { get; set; } = 0;
        public int fk_from_moneyType_moneyPrice_id { get; set; } = 0;
        public int fk_to_moneyType_moneyPrice_id { get; set; } = 0;
    }
}
