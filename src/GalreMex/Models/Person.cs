namespace GalreMex.Models
{
    public class Person
    {
        public int Id { get; set; } = 0;
        public string Name { get; set; } = null;

        public Sex Sex { get; set; } = Sex.Unknown;
        public string Number { get; set; } = null;

        public int Bills { get; set; } = 0;
    }

    public enum Sex
    {
        Unknown,
        Man,
        Woman
    }
}
