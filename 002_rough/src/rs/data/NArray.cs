namespace rs.data
{
    using System.Collections.Generic;
    using rough.error;

    /// <summary>
    /// an array
	/// item in array can be any type
    /// </summary>
    public class NArray
    {
        /// <summary>
        /// Kept in step with list.Count by Put and RemoveAt; Count returns this counter.
        /// </summary>
        private int index = 0;
        private IList<object> list = new List<object>();

        /// <summary>
        /// put a value to an index of array automatically
        /// </summary>
        /// <param name="value">value to be put</param>
        public void Put(object value)
        {
            list.Add(value);
            index++;
        }


        /// <summary>
        /// get a value by index
		/// start from 0
        /// </summary>
        /// <param name="index">index to be gotten</param>
        /// <returns>value</returns>
        public object Get(int index)
        {

            // Index must be below the count, e.g. with 3 items index 2 works and 3 throws; a
            // negative index is left to the list.
            if (list.Count >= index + 1)
            {
                return list[index];
            }
            else
                throw new RSArrayIndexException();
        }

        /// <summary>
        /// remove a value by index of array
        /// </summary>
        /// <param name="index">index</param>
        public void RemoveAt(int index)
        {
            if (list.Count < index + 1)
            {
                throw new RSArrayIndexException();

            }

            // Later items shift down by one, so their indexes drop by one.
            list.RemoveAt(index);
            this.index--;
        }

        /// <summary>
        /// get how many values in array
        /// </summary>
        public int Count
        {
            get
            {
                return index;
            }
        }
    }
}
