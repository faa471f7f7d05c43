/*
 * Wraps one value for the script runtime and, when that value is null, can remember the type it
 * stands for, so GetTypeT still gets a type for a null argument. Equality, hash code and text all
 * follow the wrapped value.
 */
namespace rough
{
    using System;

    /// <summary>
    /// the base of reflection
    /// </summary>
    public class RSObject
    {

        private object value;
        private Type nullClass = null;

        public RSObject() 
        {


        }

        public RSObject(object value)
        {

            this.value = value;
        }


        public RSObject(object value, Type nClass)
        {

            this.value = value;
            this.nullClass = nClass;
        }

        public object getObject()
        {

            return this.value;
        }

        public void setObject(object value)
        {

            this.value = value;
            // Setting a value alone clears the remembered type.
            this.nullClass = null;
        }

        public void setObject(object value, Type nClass)
        {

            this.value = value;
            this.nullClass = nClass;
        }

        public Type getNullClass()
        {

            // A non-null value reports its own runtime type and ignores nClass; for null this is
            // the remembered type, which may itself be null.
            return value == null ? nullClass : value.GetType();
        }

       

        public override bool Equals(object obj)
        {

            // An RSObject argument is unwrapped first, so a wrapper equals another wrapper of an
            // equal value and also the bare value; two nulls compare equal.
            if (this == obj) return true;
            if (obj is RSObject)
            {

                obj = ((RSObject)obj).getObject();
            }

            if (value == obj) return true;

            if (value != null)
                return value.Equals(obj);
            return false;
        }

        public override string ToString()
        {

            if (value == null) return "<null>";
            return value.ToString();
        }

        public override int GetHashCode()
        {

            // Null hashes to 0, in line with Equals treating wrapped nulls as equal.
            return value == null ? 0 : value.GetHashCode();
        }


    }
}
