/*
 * Stores array elements for scripts in a two-level table keyed by array name, then by index. Plain
 * variables and function calls throw RSUnsupportedException so that RScript's dispatch passes them
 * on to other extensions.
 */
namespace rough.extend
{
	using System.Collections.Generic;

	public class ArrayExtension : BasicExtension {

    private Dictionary<string, Dictionary<object,object>> table = new Dictionary<string,Dictionary<object,object>>();

    public override object GetVar(string name)
    {

        // Plain variables are not handled; throwing lets lookup and writes move to other
        // extensions.
        throw new RSUnsupportedException();
    }


    public override void SetVar(string name, object value)
    {

        throw new RSUnsupportedException();
    }


    public override object GetVar(string name, object index)
    {

        // A missing array or index gives null rather than an error, so getVarEntry takes null as
        // this extension's answer and stops searching.
        if (table.ContainsKey(name))
        {

            if (table[name].ContainsKey(index))
            {

                return table[name][index];
            }
        }

        return null;
    }


    public override void SetVar(string name, object index, object  value)
    {

        // The inner table is made on first write; writing an existing index overwrites it. Indexes
        // compare by Equals, so a boxed int 1 and a double 1.0 are different keys.
        if (!table.ContainsKey(name))
        {

            table[name] = new Dictionary<object, object>();
        }

        table[name][index]= value;
    }


    public override object callFunction(string name, IList<object> paramList)
    {

        throw new RSUnsupportedException();
    }

}
}
