/*
 * Marks a name no handler supports, with a fixed prefix plus the name; RScript's dispatch loops
 * catch it and move on.
 */
namespace rough 
{
    public class RSUnsupportedException:RSException
    {

        public RSUnsupportedException()
        {

        }


        public RSUnsupportedException(string name)
            : base("不支持的扩展: " + name)
        {
            
        }

  

        public override string ToString()
        {

            return base.ToString();
        }
    }
}
