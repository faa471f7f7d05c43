namespace rough
{
    /// <summary>
    /// where arg in array get variable values extension
    /// for string [var in args] or int [i=arg.value,i<=arg.max.value,step=arg.step]
    /// or int [i = i+1 ; i<= arg.max ; i=i+step]
    /// </summary>
    public interface IRSVarExtension
    {
        /// <summary>
        /// Receives dotted names such as arg.value or arg.max.value.
        /// </summary>
        object GetVar(string name);
        void SetVar(string name, object value);
    }
}
