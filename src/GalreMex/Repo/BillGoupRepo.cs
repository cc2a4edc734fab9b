using GalreMex.General;
using GalreMex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GalreMex.Repo
{
    public class BillGoupRepo : IGroupBillRepo<BillGroup>
    {
        private const string fileName = "info.txt";

        private string GetPersonPath(int id) => Path.Combine(SharedConstProp.DBPath, id.ToString());
        private string GetGBPath(int id, int groupId) => Path.Combine(GetPersonPath(id), groupId.ToString());
        private string GetGBInfoPath(int id, int groupId) => Path.Combine(GetGBPath(id, groupId), fileName);

        public Task<BillGroup> Add(BillGroup item)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (item.Id == 0)
                        item.Id = RepoFunc.GetNewId("BillGroup");

                    var pDir = GetPersonPath(item.fk_person_billGroup_id);
                    if (!Directory.Exists(pDir))
                        Directory.CreateDirectory(pDir);

                    var gbDir = GetGBPath(item.fk_person_billGroup_id, item.Id);
                    var gbInfoPath = GetGBInfoPath(item.fk_person_billGroup_id, item.Id);
                    if (!Directory.Exists(gbDir))
                        Directory.CreateDirectory(gbDir);

                    if (TextFunc.Write(item, gbInfoPath)) return item;
                }
                catch { }
                return null;
            });
        }

        public Task<BillGroup> Edit(BillGroup item)
        {
            return Add(item);
        }

        public Task<bool> Delete(int personId, int groupId)
        {
            return Task.Run(() =>
            {
                var path = GetGBPath(personId, groupId);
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

        public Task<BillGroup> Read(int personId, int groupId)
        {
            return Task.Run(() =>
            {
                var path = GetGBInfoPath(personId, groupId);
                var item = TextFunc.Read<BillGroup>(path);
                if (item != null)
                {
                    item.Bills = Directory.GetFiles(GetGBPath(personId, groupId)).Count() - 1;
                }
                return item;
            });
        }

        public int GetBills(int personId, int groupId) =>
             new BillRepo().GetOpenBillGroup(personId, groupId).Result.Count;

        public Task<List<BillGroup>> ReadAll(int personId)
        {
            return Task.Run(() =>
            {
                var path = GetPersonPath(personId);
                if (!Directory.Exists(path)) return new List<BillGroup>();
                var list = Directory.GetDirectories(path).Select(m =>
               {
                   var isIntRead = int.TryParse(Path.GetFileName(m), out var id);
                   if (isIntRead)
                       return Read(personId, id).Result;
                   else
                       return null;
               }).Where(m => m != null)
                 .OrderByDescending(m => m.Id).ToList();
                return list;
            });
        }

        public Task SetGroupBillPaid(int personId)
        {

            return Task.Run(() =>
            {
                var repo = new BillRepo();
                var items = ReadAll(personId).Result ?? new List<BillGroup>();
                foreach (var item in items)
                {
                    repo.SetBillPaid(personId, item.Id).Wait();
                }
            });
        }

        public Task<List<BillGroup>> GetOpenBillGroup(int personId)
        {
            var repo = new BillRepo();
            return Task.Run(() =>
             {
                 var items = ReadAll(personId).Result;
                 return items?.Where(item =>
                  {
                      var bils = repo.ReadAll(personId, item.Id).Result;

                      return bils?.Any(m => m.IsPaied == false) == true;
                  }).ToList();
             });
        }

        public async Task<List<Bill>> GetBills(List<int> groupIds, int personId, BillRepo billRepo)
        {
            var bills = new List<Bill>();
            foreach (var item in groupIds)
            {
                var tmpBills = await billRepo.ReadAll(personId, item);
                if (tmpBills.Count > 0)
                {
                    bills.AddRange(tmpBills);
                }
            }
            return bills;
        }
    }
}
