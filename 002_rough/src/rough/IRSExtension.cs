/*
 * Declares the hook through which a host resolves script function calls by name.
 */
using System.Collections.Generic;

namespace rough
{
    public interface IRSExtension
    {
        object callFunction(string name, IList<object> param);

    }
}
