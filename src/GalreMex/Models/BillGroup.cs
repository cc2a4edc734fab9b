using System;

namespace GalreMex.Models
{
    public class BillGroup
    {
        public int Id { get; set; } = 0;
        public string Title { get; set; } = null;
        public DateTime CreationTime { get; set; } = DateTime.Now;
        public int Bills { get; set; } = 0;
        public int fk_person_billGroup_id { get; set; } = 0;


    }
}
