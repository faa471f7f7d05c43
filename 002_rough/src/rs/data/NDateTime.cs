namespace rs.data
{
    using System;

    /// <summary>
    /// deal with date and time
    /// </summary>
    public class NDateTime
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public NDateTime()
        {
            // The current time is taken once here; every Add method works from it and returns a
            // new DateTime without changing this one.
            this.dateTime = DateTime.Now;
        }

        private DateTime dateTime = DateTime.Now;

        /// <summary>
        /// get a date,time
        /// </summary>
        /// <param name="dateTime">a date,time string</param>
        /// <returns>a DateTime object</returns>
        public static DateTime Parse(string dateTime)
        {

            // Parsing uses the current culture; input it cannot read makes DateTime.Parse throw.
            return DateTime.Parse(dateTime);
        }

        /// <summary>
        /// add a number of years
        /// </summary>
        /// <param name="d">years</param>
        /// <returns></returns>
        public DateTime AddYears(int d)
        {
            // AddYears and AddMonths take whole numbers; for example Jan 31 plus one month becomes
            // the last day of February.
            return this.dateTime.AddYears(d);
        }

        /// <summary>
        /// add a number of months
        /// </summary>
        /// <param name="d">months</param>
        /// <returns></returns>
        public DateTime AddMonths(int d)
        {
            return this.dateTime.AddMonths(d);
        }

        /// <summary>
        /// add a number of days
        /// </summary>
        /// <param name="d">days</param>
        /// <returns></returns>
        public DateTime AddDays(double d)
        {
            // Days, hours and minutes can be fractional, e.g. AddHours(1.5) adds 90 minutes.
            return this.dateTime.AddDays(d);
        }

        /// <summary>
        /// add a number of hours
        /// </summary>
        /// <param name="d">hours</param>
        /// <returns></returns>
        public DateTime AddHours(double d)
        {
            return this.dateTime.AddHours(d);
        }

        /// <summary>
        /// add a number of minutes
        /// </summary>
        /// <param name="d">minutes</param>
        /// <returns></returns>
        public DateTime AddMinutes(double d)
        {
            return this.dateTime.AddMinutes(d);
        }

        /// <summary>
        /// to string
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {

            return this.dateTime.ToString();
        }

        /// <summary>
        /// format date
        /// </summary>
        /// <param name="format">format</param>
        /// <returns></returns>
        public string ToString(string format)
        {

            // The format follows standard .NET DateTime format strings, e.g. "yyyy-MM-dd".
            return this.dateTime.ToString(format);
        }
    }
}
