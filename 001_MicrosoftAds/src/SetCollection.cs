/*
 * Holds Set objects in a list, with lookup by position or by case-insensitive name. Load fills a
 * new collection from a query over every instance of the Sets WMI class.
 */
namespace Microsoft.Ads
{
    using System.Collections;
    using System.Management;

    /// <summary>Enumerates a collection of configured set objects by name and index.</summary>
    public class SetCollection : CollectionBase
    {
        /// <summary>Initializes a new instance of the SetCollection class.</summary>
        public SetCollection()
        {
        }

        public void Add(Set Set)
        {
            List.Add(Set);
        }

        public void Remove(Set Set)
        {
            List.Remove(Set);
        }

        public virtual Set this[int index]
        {
            get
            {
                // An index outside 0 to Count-1 throws from the underlying list.
                return ((Set)(List[index]));
            }
        }

        public virtual Set this[string name]
        {
            get
            {
                foreach (Set p in List)
                {
                    // Passing true ignores case, so "Lab" finds a set named "LAB"; the first match
                    // in list order wins, and null is returned when none matches.
                    if (string.Compare(p.Name, name, true) == 0)
                    {
                        return p;
                    }
                }
                return null;
            }
        }

        public static SetCollection Load()
        {
            try
            {
                ObjectQuery objectQuery = new ObjectQuery(string.Format("SELECT * FROM Sets"));
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(Microsoft.Ads.AdsSystem.AdsScope, objectQuery);

                SetCollection ret = new SetCollection();

                // Each result becomes a Set through FromManagementObject, which reads its name and
                // description from the returned object without another lookup.
                foreach (ManagementObject obj in searcher.Get())
                {
                    ret.Add(Set.FromManagementObject(obj));
                }

                return ret;
            }

            catch (System.Exception)
            {
                // Any failure in the query or conversion is replaced by a general Exception whose
                // fixed message does not carry the original error.
                throw new System.Exception("Error loading Sets.");
            }
        }
    }
}
