using GalreMex.General;
using GalreMex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GalreMex.Repo
{
    public class BillRepo : IBillRepo<Bill>
    {
        private const string fileName = "bill-{0}.txt";
        private string GetBillName(int id) => string.Format(fileName, id);
        private string GetPersonBillsPath(int personId, int groupId) => 
            Path.Combine(SharedConstProp.DBPath, Path.Combine(personId.ToString(), groupId.ToString()));
        private string GetPBillPath(int personId, int id, int groupId)
        => Path.Combine(GetPersonBillsPath(personId, groupId), GetBillName(id));

        public Task<Bill> Add(Bill item)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (item.Id == 0)
                        item.Id = RepoFunc.GetNewId("Bill");

                    var pDir = GetPersonBillsPath(item.fk_person_bill_id, item.fk_billGroup_bill_id);
                    Directory.CreateDirectory(pDir);

                    var billPath = GetPBillPath(item.fk_person_bill_id, item.Id, item.fk_billGroup_bill_id);

                    if (TextFunc.Write(item, billPath)) return item;
                }
                catch { }
                return null;
            });
        }

        public Task<Bill> Edit(Bill item)
        {
            return Add(item);
        }

        public Task<bool> Delete(int personId, int id, int groupId)
        {
            return Task.Run(() =>
            {
                var path = GetPBillPath(personId, id, groupId);
                if (File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch
                    {
                        return false;
                    }
                }
                return true;
            });
        }

        public Task<Bill> Read(int personId, int id, int groupId)
        {
            return Task.Run(() =>
            {
                var path = GetPBillPath(personId, id, groupId);
                if (File.Exists(path))
                    return TextFunc.Read<Bill>(path);
                return null;
            });
        }

        public Task<List<Bill>> ReadAll(int personId, int groupId)
        {
            return Task.Run(() =>
            {
                var path = GetPersonBillsPath(personId, groupId);
                if (!Directory.Exists(path)) return new List<Bill>();
                var list = Directory.GetFiles(path)
                    .Where(m => Path.GetFileName(m).StartsWith("bill"))
                    .Select(m =>
                    {
                        return TextFunc.Read<Bill>(m);
                    })
                 .OrderByDescending(m => m.Id).ToList();
                return list;
            });
        }

        public Task SetBillPaid(int personId, int groupId)
        {
            return Task.Run(() =>
            {
                var items = ReadAll(personId, groupId).Result ?? new List<Bill>();
                foreach (var item in items)
                {
                    if (!item.IsPaied)
                    {
                        item.IsPaied = true;
                        item.PaiedTime = DateTime.Now;
                        Edit(item).Wait();
                    }
                }
            });
        }

        public Task SetOneBillPaid(int personId, int groupId, int billId)
        {
                   
            return Task.Run(() =>
            {
                var item = Read(personId, billId, groupId).Result;                
                    if (!item.IsPaied)
                    {
                        item.IsPaied = true;
                        item.PaiedTime = DateTime.Now;
                        Edit(item).Wait();
                    }
                
            });
        }

        public Task<List<Bill>> GetOpenBillGroup(int personId, int groupId)
        {
            return Task.Run(() =>
            {
                var items = ReadAll(personId, groupId).Result;
                return items?.Where(item => item.IsPaied == false).ToList();
            });
        }

        public async Task<List<Bill>> GetBills(List<int> billIds, int groupId, int personId)
        {
            var bills = new List<Bill>();
            foreach (var item in billIds)
            {
                var tmpBill = await Read(personId, item, groupId);
                if (tmpBill != null)
                {
                    bills.Add(tmpBill);
                }
            }
            return bills;
        }
    }
}
