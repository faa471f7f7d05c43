namespace rs.data
{
    using System.Collections.Generic;
    using System.Collections;
    using rough.error;

    /// <summary>
    /// Name-value table
    /// </summary>
    public class NHashtable
    {
        /// <summary>
        /// Keys and values are plain objects, so lookup uses the key's own Equals and GetHashCode;
        /// a null key makes the dictionary throw.
        /// </summary>
        private IDictionary<object, object> tables = new Dictionary<object, object>();
        private int count = 0;

        /// <summary>
        /// put a name-value pair
        /// </summary>
        /// <param name="name">name, cannot be null</param>
        /// <param name="ob">value, can be null</param>
        public void Put(object name, object ob)
        {
            tables[name] = ob;
            // The count is copied from the dictionary after each write, so putting an existing
            // name again replaces its value and leaves Count unchanged.
            count = tables.Count;
        }

        /// <summary>
        /// get object by an object name
        /// </summary>
        /// <param name="key">object name</param>
        /// <returns>object</returns>
        public object Get(object key)
        {

            // A missing key gives null, so a caller cannot tell a missing name from one stored
            // with a null value.
            if (tables.ContainsKey(key))
                return tables[key];
            else
                return null;
        }

        /// <summary>
        /// quantity of the name-vlaue pair
        /// </summary>
        public int Count
        {
            get
            {
                return count;
            }
        }

        /// <summary>
        /// remove a name-value pair
        /// </summary>
        /// <param name="name">name</param>
        public void RemoveAt(object name)
        {

            // Removing a name that is not present throws an array index error, unlike Get, which
            // returns null.
            if (tables.ContainsKey(name))
            {
                tables.Remove(name);
                count = tables.Count;
            }
            else
            {
                throw new RSArrayIndexException();
            }
        }


        /// <summary>
        /// get all key in this hashtable
        /// </summary>
        public NArray Key
        {
            get
            {
                // A new array is built on every read, so changes to it do not reach the table; its
                // order is the dictionary's key order.
                NArray result = new NArray();
                foreach (object key in tables.Keys)
                {
                    result.Put(key);
                }
                return result;
            }
        }
    }
}
