/*
 * Exception that keeps its message in its own field and returns only that from ToString, or null
 * after the parameterless constructor.
 */
namespace rough
{
    using System;

    public class RSReflectionException: Exception
    {

        private string name=null;

        public RSReflectionException()
        {

        }


        public RSReflectionException(string str)
            : base(str)
        {

            name = str;

        }



        public override string ToString()
        {

            return name;
        }
    }
}
