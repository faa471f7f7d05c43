/*
 * Lets scripts reach .NET objects through reflection. A "var.member" name is split at the first
 * dot; the prefix is looked up with parser.GetVar and must be an RSObject wrapping a non-null
 * object. The rest is then read as a property or public field, written as a property, indexed as a
 * list, or invoked as a method. Undotted calls named create, getClass and null build objects and
 * types by name. Arguments are unwrapped from RSObject on the way into .NET, and results other
 * than int, string or double come back wrapped in a new RSObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using rough.introspection;
using rough.error;

namespace rough.extend
{
    public class RSReflectionExtension : IRSParserExtension,IRSVarExtension,IRSArrayExtension,IRSFunctionExtension
    {
        /// <summary>
        /// Must be set through setParser before any lookup, as every dotted name resolves its
        /// prefix through it.
        /// </summary>
        private Parser parser;
        public void setParser(Parser parser)
        {
            this.parser = parser;            
        }

        /// <summary>
        /// 实现对象属性的获取
        /// 在以下场景中使用
        /// for string [var in args]形式的定义
        /// or int [i=arg.value,i<=arg.max.value,step=arg.step][i = i+1 ; i<= arg.max ; i=i+step]形式的定义
        /// </summary>
        public object GetVar(string name)
        {
            // Only the first dot splits the name, so "a.b.c" looks for a member literally named
            // "b.c" and fails with RSPropertyException. A name with no dot, a leading dot, or a
            // prefix that is not an RSObject throws RSUnsupportedException.
            int p = 0;
            if ((p = name.IndexOf('.')) > 0)
            {
                string subn = name.Substring(0, p);
                name = name.Substring(p + 1);

                object o = parser.GetVar(subn);
                if (o != null && o is RSObject)
                {
                    o = (o as RSObject).getObject();

                    if(o == null)
                        throw new RSException("变量 "+subn+" 是空");

                    return GetObjectValue(o, subn, name);

                }
            }

            throw new RSUnsupportedException();
        }

        /// <summary>
        /// i as int = arg.value
        /// </summary>
        private object GetObjectValue(object obj, string oname, string name)
        {
            // Tries a readable property first, then a public field; Type.GetProperty and GetField
            // with no binding flags match public members by exact, case-sensitive name.
            Type t = obj.GetType();
            PropertyInfo pi = t.GetProperty(name);
            if (pi != null && pi.CanRead)
            {
                return pi.GetValue(obj, null);
            }
            else
            { //尝试获取字段数据
                FieldInfo field = t.GetField(name);
                if (field != null && field.IsPublic)
                {
                    return field.GetValue(obj);
                }
                else
                    throw new RSPropertyException(oname + "." + name);
            }
        }

        public void SetVar(string name, object value)
        {
            int p = 0;
            if ((p = name.IndexOf('.')) > 0)
            {
                string subn = name.Substring(0, p);
                string objn = name.Substring(p + 1);

                object o = parser.GetVar(subn);
                if (o != null && o is RSObject)
                {
                    o = (o as RSObject).getObject();

                    if (o == null)
                        throw new RSException("变量 " + subn + " 是空");

                    // A wrapped value is unwrapped, so the property receives the .NET object
                    // itself.
                    if (value != null && value is RSObject)
                    {
                        value = (value as RSObject).getObject();
                    }

                    SetProperty(o, objn, value);
                    return;
                }
            }

            throw new RSUnsupportedException();
        }

        /// <summary>
        /// Only properties are written, never fields. A read-only property is skipped without
        /// error, and a failed SetValue, for example a type mismatch, becomes RSPropertyException.
        /// </summary>
        private void SetProperty(object obj, string propertyName, object value)
        {
            Type type = obj.GetType();
            PropertyInfo pi = type.GetProperty(propertyName);
            if (pi == null)
            {
                throw new RSPropertyException(propertyName);
                
            }
            try
            {
                if (pi.CanWrite)
                    pi.SetValue(obj, value, null);
            }
            catch
            {
                throw new RSPropertyException(propertyName);
            }
        }

        public object GetVar(string name, object index)
        {
            int p = 0;
            if ((p = name.IndexOf('.')) > 0)
            {
                string subn = name.Substring(0, p);
                name = name.Substring(p + 1);

                object o = parser.GetVar(subn);
                if (o != null && o is RSObject)
                {
                    o = (o as RSObject).getObject();

                    if (o == null)
                        throw new RSException("变量 " + subn + " 是空");

                    // 如 arg.ary[0]：读取成员，再取它的第 index 项
                    if (index is RSObject) index = (index as RSObject).getObject();
                    // For arg.ary[0], reads member ary, casts it to IList and takes item
                    // Convert.ToInt32(index). A member that is not an IList throws
                    // InvalidCastException, and a bad index throws from the list itself.
                    return ((System.Collections.IList)GetObjectValue(o, subn, name))[Convert.ToInt32(index)];
                }
            }
            
            throw new RSUnsupportedException();
          
        }

        public void SetVar(string name, object index, object value)
        {
            // Indexed assignment is always refused here.
            throw new RSUnsupportedException();
        }

        public object callFunction(string name, IList<object> paramList)
        {
      
            int p = 0;
            if ((p = name.IndexOf('.')) > 0)
            {
                string subn = name.Substring(0, p);
                name = name.Substring(p + 1);

                object o = parser.GetVar(subn);
                if (o != null && o is RSObject)
                {
                    o = (o as RSObject).getObject();

                    if (o == null)
                        throw new RSException("变量 " + subn + " 是空");

                    return NeedSplit(o, name, paramList);
                }
                else
                    throw new RSUnsupportedException();

            }
            else
            {
                // introspection ex: class.create(classname).method().method()...
                if (name == "create")
                {
                    // The first argument is the class name and the rest are constructor arguments;
                    // an empty list gives capacity -1 and throws ArgumentOutOfRangeException.
                    IList<object> cp = new List<object>(paramList.Count - 1);
                    for (int i = 1; i < paramList.Count; ++i)
                    {
                        cp.Add(paramList[i]);
                    }

                    return createObject(paramList[0].ToString(), cp);
                }
                // ex: class.getClass(classname)
                else if (name == "getClass")
                {
                    // An unknown name still returns an RSObject, wrapping a null Type.
                    return new RSObject(getClass(paramList[0].ToString()));
                }
                else if(name == "null")
                {
                    return null;
                }
            }
            throw new RSUnsupportedException();
        }

        /// <summary>
        /// 针对数组参数据自动分割调用
        /// </summary>
        private object NeedSplit(object obj, string m, IList<object> value)
        {
            int i = 0;
            int p = 0;
            int MAX_UNIT = 200; //单次分割大小（对于大数据量（数组）的情况，分割调用）

            IList<object> t = new List<object>();
            bool clzz = false, arr = false;

            foreach (object o in value)
            {
                if (o == null || o.GetType() == null)
                {
                    i++;
                    continue;
                }

                object tmp = null;
                if (o is RSObject)
                {
                    tmp = (o as RSObject).getObject();
                }
                else
                {
                    tmp = o;
                }

                if (tmp != null && tmp.GetType().IsArray && i == p)
                {
                    IList<Array> ret = new List<Array>();
                    object last = null;

                    Array a = tmp as Array;

                    int rest = a.Length % MAX_UNIT;
                    int cn = a.Length / MAX_UNIT;

                    int ptr = 0;

                    for (int j = 0; j < cn; ++j)
                    {
                        Array sub = Array.CreateInstance(a.GetType().GetElementType(),
                        MAX_UNIT);

                        Array.Copy(a, ptr, sub, 0, MAX_UNIT);
                        // This writes into the caller's list, which keeps the last chunk after the
                        // method returns.
                        value[p] = sub;

                        object r = objectMethod(obj, m, value.ToArray());

                        if (r != null && r is RSObject)
                        {
                            r = (r as RSObject).getObject();
                        }

                        Array array = r as Array;
                        arr = array != null;
                        last = r;

                        ret.Add(array);
                        ptr += MAX_UNIT;
                    }

                    if (rest != 0 || cn == 0)
                    {
                        Array sub = Array.CreateInstance(a.GetType().GetElementType(),
                        rest);


                        Array.Copy(a, ptr, sub, 0, rest);
                        value[p] = sub;

                        object r = objectMethod(obj, m, value.ToArray());

                        if (r != null && r is RSObject)
                        {
                            r = (r as RSObject).getObject();
                        }

                        Array array = r as Array;
                        arr = array != null;
                        last = r;

                        ret.Add(array);
                    }


                    // arr reflects only the last chunk's result. When it is an array, every chunk
                    // result is joined in order into one array with the first result's element
                    // type; otherwise the last result is returned and earlier results are dropped.
                    if (arr)
                    {
                        int size = 0;

                        foreach (Array _a in ret)
                        {
                            size += _a.Length;
                        }

                        Array its = Array.CreateInstance(ret[0].GetType().GetElementType(), size);

                        ptr = 0;
                        foreach (Array _a in ret)
                        {
                            Array.Copy(_a, 0, its, ptr, _a.Length);
                            ptr += _a.Length;
                        }

                        return new RSObject(its, its.GetType());
                    }
                    else
                    {
                        return last;
                    }

                }

                i++;
            }

            if (clzz)
            {
                return null;
            }

            // No array in first place, so a single call with all arguments as given.
            return objectMethod(obj, m, value.ToArray());
        }

        /// <summary>
        /// Calls a method with no arguments by name.
        /// </summary>
        protected object getObjectVar(object o, string name)
        {
            return objectMethod(o, name, new object[] { });
        }

        /// <summary>
        /// When target is itself a Type, the method is looked up on that type, so a getClass result
        /// can call its methods. introspector.getMethod sees the arguments still wrapped, and they
        /// are unwrapped only for Invoke. Lookup errors become RSException and a missing method
        /// RSReflectionException.
        /// </summary>
        protected object objectMethod(object target, string methodName, object[] param)
        {
            MethodInfo mi = null;
            try
            {
                Type type = null;
                if (target is Type)
                {
                    type = target as Type;
                }
                else
                {
                    type = target.GetType();
                }

                mi = introspector.getMethod(type, methodName, param);

            }
            catch (Exception e)
            {
                throw new RSException("异常： 调用方法 [" + methodName + "]" + e.Message);
            }

            if (mi == null)
            {
                throw new RSReflectionException("异常：方法[" + methodName + "]不存在");

            }

            try
            {
                object[] rst = new object[param.Length];

                int ct = param.Length - 1;

                for (; ct >= 0; --ct)
                {
                    object o = param[ct];
                    if (o is RSObject) o = (o as RSObject).getObject();
                    rst[ct] = o;

                }

                // Exceptions thrown by the invoked method arrive wrapped in
                // TargetInvocationException, so the message below prefers InnerException.
                return normalizeObj(mi.Invoke(target, rst), mi.ReturnType);

            }
            catch (RSException)
            {
                return nullObj;
            }
            catch (Exception e)
            {
                throw new RSReflectionException("异常： 调用方法 [" + methodName + "]" + (e.InnerException ?? e).Message);
            }

        }

        /// <summary>
        /// int, string and double pass through as they are; anything else, including null, bool or
        /// long, is wrapped with the method's declared return type.
        /// </summary>
        private object normalizeObj(object o, Type c)
        {
            if ((o is int) || (o is string) || (o is double))
            {
                return o;
            }


            return new RSObject(o, c);
        }

        private Type getClass(string name)
        {
            try
            {
                // Type.GetType returns null for a name it cannot resolve; types outside the
                // calling assembly and the core library need an assembly-qualified name.
                return Type.GetType(name);
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        private object createObject(string className, IList<object> paramList)
        {
            try
            {
                Type cls = getClass(className);
                if (cls == null)
                    return null;



                object[] rp = new object[paramList.Count];
                for (int i = 0; i < rp.Length; ++i)
                {
                    object o = paramList[i];
                    if (o is RSObject)
                    {
                        rp[i] = (o as RSObject).getObject();
                    }
                    else
                    {
                        rp[i] = o;
                    }
                }

                // Only the first constructor whose GetTypeT result has as many entries as there
                // are arguments decides; Activator.CreateInstance then picks the constructor by
                // argument types itself. When no count matches, the result is null.
                ConstructorInfo[] cs = cls.GetConstructors();
                for (int i = 0; i < cs.Length; ++i)
                {
                    ParameterInfo[] ps = cs[i].GetParameters();
                    Type[] cps = IntrospectorBase.GetTypeT(ps);
                    if (cps.Length == rp.Length)
                    {
                        return Activator.CreateInstance(cls, rp);
                    }
                }

            }
            catch (Exception e)
            {
                throw new RSException("构建对象异常 " + e.Message);
            }

            return null;
        }

        #region assit method
        /// <summary>
        /// One shared RSObject wrapping null, returned when invoking a method raises RSException.
        /// </summary>
        private RSObject nullObj = new RSObject(null);
        #endregion
        /// <summary>
        /// Resolves a method from a type, a name and an argument array.
        /// </summary>
        private IntrospectorBase introspector = new IntrospectorBase();


        
    }
}
