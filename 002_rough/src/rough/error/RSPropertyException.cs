namespace rough.error
{
    using System;

    /// <summary>
    /// not by defaul to be caused such that can not find this property
    /// </summary>
    public class RSPropertyException : Exception
    {

        /// <summary>
        /// The member name shown in ToString; null when the default constructor was used.
        /// </summary>
        private string msg=null;

        /// <summary>
        /// default constructor
        /// </summary>
        public RSPropertyException()
        {

        }

        /// <summary>
        /// constructor with message
        /// </summary>
        /// <param name="msg">thrown message</param>
        public RSPropertyException(string msg)
        {
            this.msg = msg;
        }

        /// <summary>
        /// overrides method's toString
        /// </summary>
        /// <returns>exception's info</returns>
        public override string ToString()
        {

            // The message always has the same shape with the member name inside brackets.
            return "异常：　成员["+msg+"]异常";
        }
    }
}
