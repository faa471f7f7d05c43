/*
 * Tests how extensions give scripts and the host access to variables, functions and host objects
 * beyond the core language. Each test builds a fresh BasicIO host and registers ArrayExtension,
 * RSReflectionExtension or a small local extension. ScriptRunner then loads and runs the script
 * lines and returns the captured console output. The tests check both the printed lines and the
 * state left on the host objects. Member and School are plain host objects that scripts reach by
 * dotted names. FunctionsOnly and Greeting are minimal extensions for checking how the host picks
 * and drops handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using rough;
using rough.extend;
using Xunit;

namespace RoughScript.Tests
{
    public class ExtensionTests
    {
        /// <summary>
        /// Nested target of the dotted path m.School.SchoolName.
        /// </summary>
        public class School
        {
            public string SchoolName { get; set; }
        }

        /// <summary>
        /// Scripts and the host reach these members through the reflection extension by dotted
        /// names such as m.Name or m.Take. Take appends the length of every array it receives to
        /// Sizes, so a test can see how many calls an array was split across and how large each
        /// part was.
        /// </summary>
        public class Member
        {
            public string Name { get; set; }
            public School School { get; set; }
            public List<int> Sizes = new List<int>();

            public string Greet(string other)
            {
                return Name + " greets " + other;
            }

            public Member Self()
            {
                return this;
            }

            public int[] Take(int[] items)
            {
                Sizes.Add(items.Length);
                return items;
            }

            /// <summary>
            /// The label is ignored; it lets a test pass a null first argument ahead of an array.
            /// </summary>
            public int Count(object label, int[] items)
            {
                return items.Length;
            }

            public object[] Echo(object[] items)
            {
                return items;
            }
        }

        /// <summary>
        /// Implements only callFunction and throws for every name. Registering it ahead of the
        /// reflection extension checks that dotted lookups still reach the later extension.
        /// </summary>
        private class FunctionsOnly : IRSExtension
        {
            public object callFunction(string name, IList<object> param) { throw new RSUnsupportedException(name); }
        }

        /// <summary>
        /// Overrides every variable accessor to throw, so this extension can serve nothing but the
        /// single function below.
        /// </summary>
        private class Greeting : BasicExtension
        {
            public override object GetVar(string name) { throw new RSUnsupportedException(name); }
            public override void SetVar(string name, object value) { throw new RSUnsupportedException(name); }
            public override object GetVar(string name, object index) { throw new RSUnsupportedException(name); }
            public override void SetVar(string name, object index, object value) { throw new RSUnsupportedException(name); }

            public override object callFunction(string name, IList<object> paramList)
            {
                // Arguments arrive wrapped as RSObject, so the raw value is taken with getObject
                // before concatenating. Example: hello("you") gives "hello you".
                if (name == "hello") return "hello " + (paramList[0] as RSObject).getObject();
                throw new RSUnsupportedException(name);
            }
        }

        private static Member NewMember()
        {
            // A new instance per test, so renames made by one test (to Cy or Dee) cannot leak into
            // another.
            return new Member { Name = "Ann", School = new School { SchoolName = "Tech" } };
        }

        [Fact]
        public void ArrayExtensionStoresByComputedIndex()
        {
            var host = new BasicIO();
            // ArrayExtension lets the script use arr without declaring it.
            host.RegisterExtension(new ArrayExtension());
            string[] printed = ScriptRunner.Run(host,
                "int i = 1",
                "arr[i + 1] = 10",
                "arr[0] = \"first\"",
                "print(arr[2] * 2, \" \", arr[i - 1])");
            // With i = 1, arr[i + 1] stores 10 at index 2, which prints as 20 after doubling.
            // arr[i - 1] reads index 0, giving "first".
            Assert.Equal(new[] { "20 first" }, printed);
            // An index that was never assigned reads back as null rather than failing.
            Assert.Null(host.getVarEntry("arr", new RSObject(5)));
        }

        [Fact]
        public void ReflectionReachesMembersOfHostObjectsFromAScript()
        {
            var host = new BasicIO();
            host.RegisterExtension(new RSReflectionExtension());
            Member member = NewMember();
            // Exposes the host object to the script under the name m.
            host.setScriptVar("m", member);
            string[] printed = ScriptRunner.Run(host,
                "print(m.School.SchoolName, \" \", m.Self().Greet(\"Bo\"))",
                "m.Name = \"Cy\"",
                "object math = getClass(\"System.Math\")",
                "print(m.Name, \" \", math.Abs(-3), \" \", math.Max(2, 7))",
                "print(m.Missing())");
            // m.Self().Greet("Bo") calls through a returned object, giving "Ann greets Bo".
            // math.Abs(-3) and math.Max(2, 7) call static methods on a class obtained by name.
            Assert.Equal(new[] { "Tech Ann greets Bo", "Cy 3 7" }, new[] { printed[0], printed[1] });
            // Calling an absent method does not abort the test; the error text naming Missing
            // appears in the captured output.
            Assert.Contains("方法[Missing]不存在", string.Join("\n", printed));
            // The script's assignment writes through to the host object itself.
            Assert.Equal("Cy", member.Name);
        }

        [Fact]
        public void DataClassesAreMadeAndUsedFromAScript()
        {
            var host = new BasicIO();
            host.RegisterExtension(new RSReflectionExtension());
            string[] printed = ScriptRunner.Run(host,
                "object list = create(\"rs.data.NArray\")",
                "list.Put(\"a\")",
                "list.Put(2)",
                "list.RemoveAt(0)",
                "object table = create(\"rs.data.NHashtable\")",
                "table.Put(\"k\", 5)",
                "table.Put(\"k\", 6)",
                "object now = create(\"rs.data.NDateTime\")",
                "print(list.Count, \" \", list.Get(0), \" \", table.Count, \" \", table.Get(\"k\"), \" \", table.Key.Get(0))",
                "print(now.AddDays(1).ToString(\"yyyy-MM-dd\"))",
                "object sb = create(\"System.Text.StringBuilder\", \"ab\")",
                "sb.Append(\"c\")",
                "list.Put(null)",
                "print(sb.ToString(), \" \", list.Count)");
            // Put "a", Put 2, then RemoveAt(0) leaves one element, 2. Putting "k" twice keeps one
            // entry, holding the later value 6, with "k" as its first key. StringBuilder gets "ab"
            // from its constructor argument and "c" from Append. The final Put(null) is counted,
            // raising the list to 2.
            Assert.Equal(new[] { "1 2 1 6 k", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"), "abc 2" }, printed);
        }

        [Fact]
        public void HostReachesMembersThroughTheReflectionExtension()
        {
            var host = new BasicIO();
            var reflection = new RSReflectionExtension();
            // Registration order matters here: FunctionsOnly comes first, and the lookups below
            // must still resolve through the reflection extension after it.
            host.RegisterExtension(new FunctionsOnly());
            host.RegisterExtension(reflection);
            host.RegisterExtension(new ArrayExtension());
            Member member = NewMember();
            host.setScriptVar("m", member);
            host.setScriptVar("text", typeof(string));

            // A dotted name is walked member by member from the host object to the nested
            // property.
            Assert.Equal("Tech", host.getScriptVar("m.School.SchoolName"));
            Assert.Equal("Ann", host.getVarEntry("m.Name", null));
            host.setVarEntry("m.Name", null, "Dee");
            Assert.Equal("Dee", member.Name);
            // No extension knows the plain name x, so setting it fails with
            // RSUnsupportedException.
            Assert.Throws<RSUnsupportedException>(() => host.setVarEntry("x", null, 5));

            int[] items = new int[450];
            object taken = reflection.callFunction("m.Take", new List<object> { new RSObject(items) });
            // The test expects the 450 items to reach Take as three calls of 200, 200 and 50. It
            // also expects the whole original array to come back as the result.
            Assert.Equal(new[] { 200, 200, 50 }, member.Sizes);
            Assert.Equal(items, ((RSObject)taken).getObject());
            // An empty array still causes exactly one call, adding a 0 to Sizes.
            reflection.callFunction("m.Take", new List<object> { new RSObject(new int[0]) });
            Assert.Equal(new[] { 200, 200, 50, 0 }, member.Sizes);
            // The index argument selects element 1 of the Sizes list, which is the second 200.
            Assert.Equal(200, host.getVarEntry("m.Sizes", new RSObject(1)));
            // Unlike the array results, which come back as RSObject, this int result is compared
            // unwrapped. The null label is passed through as it is.
            Assert.Equal(450, reflection.callFunction("m.Count", new List<object> { new RSObject(null), new RSObject(items) }));
            object[] mixed = { null, "b", 3 };
            // A mixed object array holding a null goes through Echo without change.
            Assert.Equal(mixed, ((RSObject)reflection.callFunction("m.Echo", new List<object> { new RSObject(mixed) })).getObject());
            // text holds typeof(string), so this calls the static String.Concat on null, "b" and
            // 3. The null adds nothing, which gives "b3".
            Assert.Equal("b3", reflection.callFunction("text.Concat", new List<object> { new RSObject(mixed) }));

            // An unknown leading name makes the reflection extension throw RSUnsupportedException
            // instead of returning null.
            Assert.Throws<RSUnsupportedException>(() => reflection.callFunction("nothing.Take", new List<object>()));
            ScriptRunner.Run(host, "int k = 1");
            // Through the host, an absent method surfaces as RSException, and the message names
            // the method.
            Assert.Contains("Missing", Assert.Throws<RSException>(() => host.callScriptFunction("m.Missing", new List<object>())).Message);
        }

        [Fact]
        public void BasicExtensionAddsFunctionsUntilUnregistered()
        {
            var host = new BasicIO();
            var greeting = new Greeting();
            host.RegisterExtension(greeting);
            Assert.Equal(new[] { "hello you" }, ScriptRunner.Run(host, "print(hello(\"you\"))"));

            // The same lines are still loaded, so Run executes them again, now without a handler
            // for hello. The first error entry then names hello.
            host.unRegisterExtension(greeting);
            host.Run();
            Assert.Contains("不支持的扩展: hello", host.GetError()[0]);
        }

        [Fact]
        public void BuiltInsConvertPrintSleepAndReportAlert()
        {
            var host = new BasicIO();
            host.RegisterExtension(new RSReflectionExtension());
            host.setScriptVar("scores", new[] { 3, 1, 2 });
            string[] printed = ScriptRunner.Run(host,
                "object d = parseDateTime(\"2020-01-02 03:04:05\")",
                "object list = parseArray(scores)",
                "print(parseInteger(\"42\") + 1, \" \", parseDouble(\"1.5\") * 2, \" \", parseBoolean(\"true\"), \" \", parseChar(\"x\"))",
                "print(parseFloat(\"2.5\"), \" \", parseDecimal(\"3.25\"), \" \", d.Year, \" \", list.Count, \" \", list.Get(2))");
            // parseInteger("42") + 1 is 43 and parseDouble("1.5") * 2 is 3. parseArray copies the
            // host array 3, 1, 2 in order, so the list has 3 elements and Get(2) gives 2.
            Assert.Equal(new[] { "43 3 True x", "2.5 3.25 2020 3 2" }, printed);

            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            // The listener is added only around the run, and removed in finally so later tests do
            // not write into it.
            Trace.Listeners.Add(listener);
            var clock = Stopwatch.StartNew();
            try
            {
                // Reset clears the earlier lines and variables, so only the two new lines run.
                host.Reset();
                ScriptRunner.Run(host, "sleepMilliseconds(60)", "println(\"to \", \"trace\")");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            // Allows 5 ms of slack below the 60 ms requested from sleepMilliseconds.
            Assert.True(clock.ElapsedMilliseconds >= 55);
            // println output is expected on the Trace listeners, joined into one line.
            Assert.Contains("to trace", trace.ToString());

            host.Reset();
            host.Load(new[] { "alert(\"hi\")" }, 1);
            // alert is expected to fail: Run returns null, and Capture keeps the error output off
            // the real console.
            ScriptRunner.Capture(() => Assert.Null(host.Run()));
            Assert.Contains("PresentationFramework", host.GetError()[0]);
        }
    }
}
