/*
 * Bare exception type with no message, fields or extra members.
 */
namespace rough
{
    using System;

    public class RetException : Exception
    {

        public RetException()
        {

        }


    }
}
