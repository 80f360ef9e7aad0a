using System.Collections;
using System.Collections.Generic;

namespace Quabera
{
    /// <summary>
    /// The tags of one inventory response.
    /// </summary>
    internal class Inventory : IEnumerable
    {
        private List<Tag> _tags = new List<Tag>();

        /// <summary>
        /// Gets the tags.
        /// </summary>
        public List<Tag> Tags { get { return _tags; } }

        /// <summary>
        /// Enumerates the tags.
        /// </summary>
        public IEnumerator GetEnumerator() { return _tags.GetEnumerator(); }
    }
}
