/*
 * Holds a name, a version string and a list of Container objects.
 */
using System.Collections.Generic;

namespace DLNA {
    public class Feature {
        public string Name { get; set; }
        public string Version { get; set; }
        public List<Container> Containers { get; set; }
    }
}
