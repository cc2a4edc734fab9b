/*
 * Declares async add, edit, delete and read operations in which delete and reads take a person id
 * as well as the item id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalreMex.Repo
{
    public interface IGroupBillRepo<T> where T : class, new()
    {
        Task<T> Add(T item);
        Task<T> Edit(T item);
        Task<bool> Delete(int personId, int id);
        Task<T> Read(int personId, int id);
        Task<List<T>> ReadAll(int personId);
    }
}
