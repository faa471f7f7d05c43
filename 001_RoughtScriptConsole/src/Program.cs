using System;
using rough;
using rough.extend;

namespace RoughtScriptConsole
{
    public class Program
    {
        static void Main(string[] args)
        {
            BasicIO rs = new BasicIO();
            rs.RegisterExtension(new RSReflectionExtension());

            string[] source = {
                "int a=1,b=2"
                ,"if a>b"
                ," print(\"a>b\")"
                ," else "
                ," print(\"a<b\")"
                ," endif"
            };

            // The second argument is the number of the first line, which error messages count
            // from.
            rs.Load(source, 1);

            rs.Run();

            // Keeps the console window open until a key is pressed.
            Console.ReadKey();
        }
    }
}
