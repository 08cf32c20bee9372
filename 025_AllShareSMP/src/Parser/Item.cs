/*
 * Plain data for one parsed entry; Resources stays null until a caller assigns a list.
 */
using System.Collections.Generic;

namespace AllShare.SMP.Parser
{
    public class Item
    {
        public string ID;
        public string ParentID;
        public string Restricted;
        public string Class;
        public string Title;
        public string ObjectUpdateID;
        public List<Res> Resources;
    }
}
