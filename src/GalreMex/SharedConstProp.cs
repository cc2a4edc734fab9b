namespace GalreMex
{
    public static class SharedConstProp
    {
        public static string DBPath { get; set; } = null;
    }
}
