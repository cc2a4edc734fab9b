using GalreMex.General;
using GalreMex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GalreMex.Repo
{
    public class PersonRepo : IRepo<Person>
    {
        private const string fileName = "info.txt";

        private string GetPersonPath(int id) => Path.Combine(SharedConstProp.DBPath, id.ToString());
        private string GetPersonInfoPath(int id) => Path.Combine(GetPersonPath(id), fileName);

        public Task<Person> Add(Person person)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (person.Id == 0)
                        person.Id = RepoFunc.GetNewId("Person");

                    var dir = GetPersonPath(person.Id);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    var path = GetPersonInfoPath(person.Id);

                    if (TextFunc.Write(person, path)) return person;
                }
                catch { }
                return null;
            });
        }

        public Task<Person> Edit(Person person)
        {
            return Add(person);
        }

        public Task<bool> Delete(int id)
        {
            return Task.Run(() =>
            {
                var path = GetPersonPath(id);
                if (Directory.Exists(path))
                {
                    try
                    {
                        Directory.Delete(path, true);
                    }
                    catch
                    {
                        return false;
                    }
                }
                return true;
            });
        }

        public Task<Person> Read(int id)
        {
            return Task.Run(() =>
            {
                var path = GetPersonInfoPath(id);
                var item = TextFunc.Read<Person>(path);
                if (item != null)
                {
                    item.Bills = new BillGoupRepo().GetOpenBillGroup(id).Result.Count;
                }
                return item;
            });
        }
        public int GetBills(int id) => new BillGoupRepo().GetOpenBillGroup(id).Result.Count;

        public Task<List<Person>> ReadAll()
        {
            return Task.Run(() =>
            {
                var path = SharedConstProp.DBPath;
                var list = Directory.GetDirectories(path).Select(m =>
                {
                    var isIntRead = int.TryParse(Path.GetFileName(m), out var id);
                    if (isIntRead)
                        return Read(id).Result;
                    else
                        return null;
                }).Where(m => m != null)
                  .OrderByDescending(m => m.Id).ToList();
                return list;
            });
        }

        public async Task<List<Bill>> GetBills(List<int> personIds, BillGoupRepo goupRepo, BillRepo billRepo)
        {
            var bills = new List<Bill>();
            foreach (var p in personIds)
            {
                var gbills = await goupRepo.ReadAll(p);
                foreach (var gbill in gbills)
                {
                    var tmpBills = await billRepo.ReadAll(p, gbill.Id);
                    if (tmpBills.Count > 0)
                    {
                        bills.AddRange(tmpBills);
                    }
                }
            }
            return bills;
        }
    }
}
