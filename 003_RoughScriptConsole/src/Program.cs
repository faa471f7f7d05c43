/*
 * Runs a script against host data: it creates the engine, registers an extension, publishes a User
 * with a nested School under the script name "user", then loads and runs the script file and waits
 * for a key.
 */
using rough;
using rough.extend;
using System;

namespace RoughScriptConsole
{
    class Program
    {   
        public class User
        {
            public string Name { get; set; }
            public School School { get; set; }
            public int Age { get; set; }

        }
        public class School
        {            
            public string SchoolName { get; set; }
            
            /// <summary>
            /// Appends the suffix to the number, so 3 gives "3班".
            /// </summary>
            public string GetClassName(int classNo)
            {
                return classNo + "班";
            }
        }

        static void Main(string[] args)
        {
            var script = new BasicIO();
            var sre = new RSReflectionExtension();

            // The extension is registered before the script is loaded and run.
            script.RegisterExtension(sre);

            var user = new User()
            {
                Name = "张三",
                Age = 25,
                School = new School()
                {
                    SchoolName = "科技大"
                }
            };

            // Scripts reach this object by the name "user".
            script.setScriptVar("user", user);

            // The script path is the first argument; without one the old path on an H: drive is used.
            script.Load(args.Length > 0 ? args[0] : "H:\\脚本程序\\RoughScript\\示例\\test2.rs");
            script.Run();
            Console.ReadKey();
        }
    }
}
