/*
 * Contract for dispatching a named call with its positional argument list.
 */
using System.Collections.Generic;

namespace rough
{
    public interface IRSFunctionExtension
    {
        object callFunction(string name, IList<object> paramList);

    }
}
