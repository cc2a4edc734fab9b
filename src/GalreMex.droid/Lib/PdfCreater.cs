/*
 * Holds a Save method that takes HTML text and a destination path.
 */
namespace GalreMex.droid.Lib
{
    public class PdfCreater
    {
        public void Save(string html, string path)
        {
        }
    }
}
