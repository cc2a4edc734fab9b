using GalreMex.General;
using GalreMex.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GalreMex.Repo
{
    public class MoneyPriceRepo : IRepo<MoneyPrice>
    {
        private const string fileName = "moneyprice.txt";
        private string GetMoneyPricePath() => Path.Combine(SharedConstProp.DBPath, fileName);

        public Task<MoneyPrice> Add(MoneyPrice moneyPrice)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (moneyPrice.Id == 0)
                        moneyPrice.Id = RepoFunc.GetNewId("MoneyPrice");

                    var path = GetMoneyPricePath();
                    Directory.CreateDirectory(SharedConstProp.DBPath);

                    var cList = new List<MoneyPrice>() { moneyPrice };

                    if (File.Exists(path))
                    {
                        var list = TextFunc.Read<List<MoneyPrice>>(path);
                        if (list?.Count > 0)
                            cList.AddRange(list.Where(item => item.Id != moneyPrice.Id));
                    }

                    TextFunc.Write(cList, path);
                    return moneyPrice;
                }
                catch { }
                return null;
            });
        }

        public Task<MoneyPrice> Edit(MoneyPrice moneyPrice)
        {
            return Add(moneyPrice);
        }

        public Task<bool> Delete(int id)
        {
            return Task.Run(() =>
            {
                try
                {
                    var path = GetMoneyPricePath();
                    if (File.Exists(path))
                    {
                        var list = TextFunc.Read<List<MoneyPrice>>(path);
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

        public Task<MoneyPrice> Read(int id)
        {
            return Task.Run(() =>
            {
                try
                {
                    var path = GetMoneyPricePath();
                    if (File.Exists(path))
                    {
                        var list = TextFunc.Read<List<MoneyPrice>>(path);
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

        public Task<List<MoneyPrice>> ReadAll()
        {
            return Task.Run(() =>
            {
                var path = GetMoneyPricePath();
                if (File.Exists(path))
                {
                    var list = TextFunc.Read<List<MoneyPrice>>(path);
                    return list;
                }
                else return null;
            });
        }
    }
}
