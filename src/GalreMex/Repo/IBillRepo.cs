using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalreMex.Repo
{
    public interface IBillRepo<T>
        where T: class, new()
    {
        Task<T> Add(T item);
        Task<T> Edit(T item);
        Task<bool> Delete(int personId, int id, int groupId);
        Task<T> Read(int personId, int id, int groupId);
        Task<List<T>> ReadAll(int personId, int groupId);
    }
}
