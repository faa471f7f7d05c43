namespace rough.error
{
    using System;

    /// <summary>
	/// by default can not find this array index 
	/// caused the  
    /// thrown out of exception
    /// </summary>
    public class RSArrayIndexException : Exception
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public RSArrayIndexException()
        {

        }

        public override string ToString()
        {            
            return "异常: 数组越界异常";            
        }


    }
}
