using System;

namespace rough.error
{
    /// <summary>
    /// 数组下标越界异常
    /// </summary>
    public class RSArrayIndexException : Exception
    {
        public RSArrayIndexException() : base()
        {
            
        }

        public override string ToString()
        {            
            return "异常: 数组越界异常";            
        }
    }
}
