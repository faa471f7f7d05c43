/*
 * Record of a line span from startLine to endLine, with parameter names and a name-to-value map;
 * ToString joins all four, separated by spaces.
 */
namespace rough
{
	using System.Collections.Generic;

public class FuncEntry {
	
     public int startLine;
	
	  public int endLine;

    public IList<string> paramNames;

    public IDictionary<string, object> param;


    public FuncEntry() {

        startLine = 0;
        endLine = 0;
        paramNames = new List<string>(4);
        param=new Dictionary<string,object>();
    }

    public  override string ToString(){

        string info = "" + startLine + " ";
        info += endLine + " ";
        info += string.Join(",", paramNames) + " ";
	    // Each map pair prints in KeyValuePair form, such as [x, 1].
	    info+=string.Join(",", param);


        return info;
    }
}
}
