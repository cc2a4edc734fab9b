namespace GalreMex.droid.Resources.values
{
    public static class paging
    {
        /// <summary>The delay, in milliseconds, of a page change that goes back: none.</summary>
        public const int back = 0;
    }
}
