namespace rough.extend
{
    using System.Collections.Generic;

    /**
     * The Base extension
     */
    public abstract class BasicExtension : IRSExtension, IRSVarExtension, IRSArrayExtension, IRSFunctionExtension
    {

        /**
         * 
         * @param name 变量名
         * @return 变量的值，找不到返回 null
         */
        public abstract object GetVar(string name);

        /// <summary>
        /// An extension that does not handle a name should throw; the script's getVarEntry then
        /// moves on to the next extension.
        /// </summary>
        public abstract void SetVar(string name, object value);

        /**
         * 
         * @param name 变量名
         * @param index 数组位置
         * @return 数组对应位置的值，找不到返回 null
         */
        public abstract object GetVar(string name, object index);

        /**
         * 
         * @param name 变量名
         * @param index 数组对应位置，没有则创建
         * @param value 数组对应位置的值
         */
        public abstract void SetVar(string name, object index, object value);

        /// <summary>
        /// Throw an RSException for names not handled, so the script goes on to the next extension.
        /// </summary>
        public abstract object callFunction(string name, IList<object> paramList);


    }
}
