using Newtonsoft.Json;
using System.IO;

namespace GalreMex.General
{
    public static class TextFunc
    {
        static object ReadWriteLock = new object();

        public static bool Write(object obj, string path)
        {
            lock (ReadWriteLock)
            {
                try
                {
                    if (File.Exists(path))
                        File.Delete(path);
                    var str = JsonConvert.SerializeObject(obj);
                    using (var file = new StreamWriter(path))
                    {
                        file.Write(str);
                    }
                    return true;
                }
                catch { }
                return false;
            }
        }

        public static T Read<T>(string path) where T : class, new()
        {
            lock (ReadWriteLock)
            {
                T item = null;
                try
                {
                    if (!File.Exists(path))
                        return item;
                    using (var file = new StreamReader(path))
                    {
                        item = JsonConvert.DeserializeObject<T>(file.ReadToEnd());
                    }
                    return item;
                }
                catch { }
                return null;
            }
        }
    }
}
