using GalreMex.Repo;

using System.IO;

namespace GalreMex.General
{
    public static class RepoFunc
    {
        static object lockObj = new object();

        static string GetModelIdPath(string name) => Path.Combine(SharedConstProp.DBPath, name);
        public static int GetNewId(string modelName)
        {
            lock (lockObj)
            {
                var path = GetModelIdPath(modelName);
                Directory.CreateDirectory(SharedConstProp.DBPath);

                int id = 1;
                if (File.Exists(path))
                {
                    var idStr = File.ReadAllText(path);
                    var isInt = int.TryParse(idStr, out id);
                    if (isInt) id++;
                    File.Delete(path);
                }

                File.WriteAllText(path, id.ToString());
                return id;
            }
        }
        
    }
}
