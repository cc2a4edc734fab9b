namespace GalreMex.Models
{
    public class MoneyType
    {
        public int Id { get; set; } = 0;
        public string Name { get; set; } = null;
    }
}
