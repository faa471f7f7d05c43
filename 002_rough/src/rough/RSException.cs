namespace rough
{
    using System;

    /// <summary>
    /// throwed out by default
    /// </summary>
    public class RSException:Exception
    {

        /// <summary>
        /// Starts empty, so with the default constructor ToString returns an empty string instead
        /// of the base text.
        /// </summary>
        private string error = "";


        public RSException()
        {

        }
		
	    /// <summary>
        /// constructor with message
        /// </summary>
        /// <param name="error">thrown message</param>
        public RSException(string error)
            : base(error)
        {
            this.error = error;
        }


        /// <summary>
        /// overrides method's toString
        /// </summary>
        /// <returns>exception's info</returns>
        public override string ToString()
        {

            // Only a null error string gives the base exception text.
            if (this.error != null)
            {

                return this.error;

            }
            else
                return base.ToString();
        }
    }
}
