/*
 * Reflection helpers that let scripts read and write members of .NET objects wrapped in RSObject
 * and call their methods. GetValue walks a dotted path by repeated GetProperty calls. GetProperty
 * and SetProperty look for a public property first, then a public field. GetMethodValue unwraps
 * the arguments, renames a few list operations and finds a method through getMethod, which matches
 * on the argument types from GetTypeT. When the wrapped value is itself a Type, members are looked
 * up on the type it describes, so static members can be reached through a type object.
 */
namespace rough.introspection
{
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// the base of the script Reflection
    /// </summary>
    public class IntrospectorBase
    {
        protected IDictionary<object, object> classMethodMaps = new Dictionary<object, object>();
        protected IDictionary<object, object> cachedClassNames = new Dictionary<object, object>();

        /// <summary>
        /// Finds a public method by name whose parameters fit the argument types from GetTypeT;
        /// returns null when none fits, and GetMethodValue turns that null into an RSException.
        /// </summary>
        public MethodInfo getMethod(Type c, string name, object[] paramsList)
        {
            Type[] paramList = GetTypeT(paramsList);
            return c.GetMethod(name, paramList);
        }

        /// <summary>
        /// get param's type
        /// </summary>
        /// <param name="paramsList"> params</param>
        /// <returns></returns>
        public static Type[] GetTypeT(object[] paramsList)
        {
            Type[] result = new Type[paramsList.Length];
            for (int i = 0; i < result.Length; i++)
            {
                object ob=paramsList[i];
                // RSObject arguments give the type of the value they wrap; a null, with no type of
                // its own, is looked up as object.
                if (ob != null && ob is RSObject)
                {

                    result[i] = ((RSObject)ob).getNullClass() ?? typeof(object);

                }
                else
                {

                    result[i] = ob == null ? typeof(object) : ob.GetType();

                }
            }


            return result;
        }

        /// <summary>
        /// get the param's type
        /// </summary>
        /// <param name="paramsList"> params</param>
        /// <returns></returns>
        public static Type[] GetTypeT(ParameterInfo[] paramsList)
        {
            // Parameter types in declaration order.
            Type[] result = new Type[paramsList.Length];
            for (int i = 0; i < result.Length; i++)
            {


                result[i] = paramsList[i].ParameterType;


            }
            return result;
        }

        /// <summary>
        /// get value by a dotted path of properties or fields
        /// </summary>
        /// <param name="obj">指定的对象</param>
        /// <param name="name">属性名, 如 School.SchoolName</param>
        /// <returns>the last value| return null maybe not  match</returns>
        public static object GetValue(object obj, string name)
        {
            // Each dotted segment is read from the previous result. Example: School.SchoolName
            // reads School from obj, then SchoolName from that value; a segment matching no member
            // yields null.
            RSObject value = new RSObject(obj);
            foreach (string n in name.Split('.'))
            {
                value = GetProperty(value, n);
                if (value == null) return null;
            }
            return value.getObject();
        }

        /// <summary>
        /// get value by property
        /// </summary>
        /// <param name="obj">指定的对象</param>
        /// <param name="name">属性名</param>
        /// <returns>result| return null maybe not  match</returns>
        public static RSObject GetProperty(RSObject obj, string name)
        {

            Type classObj = obj.getObject().GetType();
            // The runtime type of a Type object is System.RuntimeType; in that case lookup
            // switches to the type the object describes, which gives scripts that type's static
            // members.
            if (classObj.FullName == "System.RuntimeType")
            {
                classObj = obj.getObject() as Type;

            }
            PropertyInfo[] properties = classObj.GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {

                PropertyInfo property = properties[i];
                // Names match exactly and case-sensitively, and properties are tried before
                // fields.
                if (property.Name == name)
                {

                    PropertyInfo p = classObj.GetProperty(name);
                    return new RSObject(p.GetValue(obj.getObject(), null));
                }
            }
            FieldInfo[] fields = classObj.GetFields();

            for (int i = 0; i < fields.Length; i++)
            {

                FieldInfo field = fields[i];

                if (field.Name == name)
                {

                    FieldInfo f = classObj.GetField(name);
                    return new RSObject(f.GetValue(obj.getObject()));
                }
            }
            // Null here means no member matched; a member whose value is null instead gives an
            // RSObject wrapping null.
            return null;

        }

        /**
         * 
         * @param obj 指定的对象
         * @param name 属性名
         * @param value 值
         */
        public static void SetProperty(RSObject obj, string name, RSObject value)
        {
            // Uses the same lookup as GetProperty and assigns value's wrapped value; a name that
            // matches nothing is left with no effect and no error.
            Type classObj = obj.getObject().GetType();
            if (classObj.FullName == "System.RuntimeType")
            {
                classObj = obj.getObject() as Type;

            }
            PropertyInfo[] properties = classObj.GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {

                PropertyInfo property = properties[i];
                if (property.Name == name)
                {

                    PropertyInfo p = classObj.GetProperty(name); 
                     
                    // Reflection throws ArgumentException if the value's type does not fit the
                    // property.
                    p.SetValue(obj.getObject(), value.getObject(), null);
                    return;
                }
            }
            FieldInfo[] fields = classObj.GetFields();

            for (int i = 0; i < fields.Length; i++)
            {

                FieldInfo field = fields[i];

                if (field.Name == name)
                {

                    FieldInfo f = classObj.GetField(name);
                    f.SetValue(obj.getObject(), value.getObject());
                    return;
                }
            }

        }


        /**
         * 
         * @param obj 方法的对象
         * @param name 方法的名称
         * @param paramList 参数列表
         * @return 返回值
         */
        public static RSObject GetMethodValue(RSObject obj, string name, IList<RSObject> paramList)
        {

            Type classObj = obj.getObject().GetType();
            if (classObj.FullName == "System.RuntimeType")
            {
                classObj = obj.getObject() as Type;

            }
            // Arguments are unwrapped before the lookup, so GetTypeT sees bare values: a null
            // becomes typeof(object), and any type its RSObject remembered is not used.
            IList<object> param = new List<object>();
            foreach(RSObject ro in paramList)
            {
                param.Add(ro.getObject());

            }
            // For IList targets, script names map to .NET members: get becomes the get_Item
            // indexer getter, count becomes the get_Count getter, and set calls Add, so it appends
            // rather than replacing. Other names pass through unchanged.
            if (obj.getObject() is System.Collections.IList)
            {

                switch (name)
                {
                    case "get":
                        name = "get_Item";
                        break;
                    case "set":
                        name = "Add";
                        break;
                    case "count":
                        name = "get_Count";
                        break;
                    case "indexOf":
                        name = "IndexOf";
                        break;
                    case "remove":
                        name = "Remove";
                        break;
                    case "removeAt":
                        name = "RemoveAt";
                        break;

                }




            }
            // A method that matches nothing, or that throws, is a script error.
            MethodInfo method = new IntrospectorBase().getMethod(classObj, name, param.ToArray());
            if (method == null) throw new RSException("异常：方法[" + name + "]不存在");
            object result = null;
            try
            {
                // For a Type target, a static method ignores the Type passed as its target.
                result = method.Invoke(obj.getObject(), param.ToArray());
            }
            catch (Exception e)
            {
                // Invoke wraps an exception thrown by the method in a TargetInvocationException,
                // so the inner exception's message is used when there is one.
                throw new RSException("异常： 调用方法 [" + name + "]" + (e.InnerException ?? e).Message);
            }
            // A void method gives an RSObject wrapping null.
            return new RSObject(result);
        }
    }
}
