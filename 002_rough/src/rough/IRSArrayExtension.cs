namespace rough
{
    /// <summary>
    /// 对数组方式获取的数据项自定义支持
    /// 如 ary[] ary[0] = arg.ary[] arg.ary[0]
    /// </summary>
    public interface IRSArrayExtension
    {
        /// <summary>
        /// name may be dotted, as in arg.ary; index is the raw subscript value.
        /// </summary>
        object GetVar(string name,object index);
        void SetVar(string name, object index, object value);
    }
}
