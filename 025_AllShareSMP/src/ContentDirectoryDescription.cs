/*
 * Holds the content-directory actions a server offers and answers membership queries with a linear
 * search of that list.
 */
using System.Collections.Generic;

namespace AllShare.SMP
{
    public class ContentDirectoryDescription
    {
        public List<ServiceActions> ActionList { get; private set; }

        public ContentDirectoryDescription()
        {
            ActionList = new List<ServiceActions>();
        }

        public ContentDirectoryDescription(IEnumerable<ServiceActions> actions)
        {
            // Copies the given sequence, so later changes to it do not affect ActionList; a null
            // argument throws from the List constructor.
            ActionList = new List<ServiceActions>(actions);
        }

        public bool IsSupport(ServiceActions action)
        {
            return ActionList.Contains(action);
        }
    }
}
