using GalreMex.General;
using GalreMex.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GalreMex.Repo
{
    public class MoneyTypeRepo : IRepo<MoneyType>
    {
        private const string fileName = "moneytype.txt";
        private string GetMoneyTypePath() => Path.Combine(SharedConstProp.DBPath, fileName);

        public Task<MoneyType> Add(MoneyType moneyType)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (moneyType.Id == 0)
                        moneyType.Id = RepoFunc.GetNewId("MoneyType");

                    var path = GetMoneyTypePath();
                    Directory.CreateDirectory(SharedConstProp.DBPath);

                    var cList = new List<MoneyType>() { moneyType };

                    if (File.Exists(path))
                    {
                        var list = TextFunc.Read<List<MoneyType>>(path);
                        if (list?.Count > 0)
                            cList.AddRange(list.Where(item => item.Id != moneyType.Id));
                    }

                    TextFunc.Write(cList, path);
                    return moneyType;
                }
                catch { }
                return null;
            });
        }

        public Task<MoneyType> Edit(MoneyType moneyType)
        {
            return Add(moneyType);
        }

        public Task<bool> Delete(int id)
        {
            return Task.Run(() =>
            {
                try
                {
                    var path = GetMoneyTypePath();
                    if (File.Exists(path))
                    {
                        var list = TextFunc.Read<List<MoneyType>>(path);
                        if (list?.Count > 0)
                            list = list.Where(item => item.Id != id).ToList();

                        TextFunc.Write(list, path);
                    }
                    return true;
                }
                catch { }
                return false;
            });
        }

        public Task<MoneyType> Read(int id)
        {
            return Task.Run(() =>
            {
                try
                {
                    var path = GetMoneyTypePath();
                    if (File.Exists(path))
                    {
                        var list = TextFunc.Read<List<MoneyType>>(path);
                        if (list?.Count > 0)
                            return list.FirstOrDefault(item => item.Id == id);
                        else return null;
                    }
                    else return null;
                }
                catch { }
                return null;
            });
        }

        public Task<List<MoneyType>> ReadAll()
        {
            return Task.Run(() =>
            {
                var path = GetMoneyTypePath();
                if (File.Exists(path))
                {
                    var list = TextFunc.Read<List<MoneyType>>(path);
                    return list;
                }
                else return null;
            });
        }
    }
}
