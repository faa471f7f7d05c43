/*
 * Tests the core script language with no extensions registered. Each test runs lines on a fresh
 * BasicIO host through ScriptRunner and compares the printed lines. The tests cover arithmetic,
 * precedence and types, comments and line continuation, unary operators, branches and loops, user
 * functions, and variables shared with the host. They also cover stopping at return and resuming
 * with cont, LoadLine and Reset, and how a runtime error is reported.
 */
using System.Collections.Generic;
using System.Globalization;
using rough;
using Xunit;

namespace RoughScript.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void ExpressionsFollowTypesPrecedenceAndLineRules()
        {
            string[] printed = ScriptRunner.Run(new BasicIO(),
                "int a=1,b=2",
                "string s = \"n=\"   # a comment",
                "double d = 2.5",
                "bool t = true",
                "object o = \"o\"",
                "print(a + b * 3 - (a + b) * 2, \" \", 7 / b, \" \", 7 % 3, \" \", d * b, \" \", a + d)",
                "print(s + a, \" \", a < b && b >= 2, \" \", a == b || t, \" \", a != b, \" \", o)",
                "print(\"joined \", ...",
                "  a + b)",
                "print(\"a # b ...",
                "c\")",
                "print(1 + 2 * 3 > 6, \" \", 1 < 2 && 3 * 4 + 1 > 12)");
            // With a = 1 and b = 2: 1 + 6 - 6 gives 1, 7 / 2 divides as integers to 3, and 2.5 * 2
            // prints as 5. A trailing "..." joins the next line, even inside a string literal,
            // where # is kept as text.
            Assert.Equal(new[] { "1 3 1 5 3.5", "n=1 True True True o", "joined 3", "a # b c", "True True" }, printed);

            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so this checks that number literals with a dot
            // still parse and compare correctly under that culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(new[] { "True" }, ScriptRunner.Run(new BasicIO(), "print(0.5 + 0.25 == 0.75)"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UnaryMinusNegatesOneOperandAndLeavesItsVariable()
        {
            string[] printed = ScriptRunner.Run(new BasicIO(),
                "int a = 5",
                "int b = -a",
                "print(a, \" \", b, \" \", -1 + 2, \" \", -(a) + a, \" \", a)");
            // -a gives -5 while a stays 5. -1 + 2 is 1, so the minus binds only to 1, and -(a) + a
            // cancels to 0.
            Assert.Equal(new[] { "5 -5 1 0 5" }, printed);
        }

        [Fact]
        public void NotNegatesOneOperandAndLeavesItsVariable()
        {
            string[] printed = ScriptRunner.Run(new BasicIO(),
                "bool t = true",
                "bool f = false",
                "if !t",
                "  print(\"wrong\")",
                "endif",
                "print(t, \" \", !f && t, \" \", !3, \" \", !0)",
                "print(!(1 > 2), \" \", !(1 > 2) && t, \" \", !(t) || f, \" \", !(3 - 3), \" \", !(1 + 1))");
            // ! treats nonzero numbers as true and 0 as false, so !3 is False and !0 is True. In
            // the second line, !(3 - 3) is True and !(1 + 1) is False.
            Assert.Equal(new[] { "True True False True", "True True False True False" }, printed);
        }

        [Fact]
        public void ControlFlowTakesTheRightBranchesAndLoops()
        {
            string[] printed = ScriptRunner.Run(new BasicIO(),
                "int x = 2",
                "if x == 1",
                "  print(\"one\")",
                "elseif x == 2",
                "  print(\"two\")",
                "else",
                "  print(\"other\")",
                "endif",
                "if x > 5",
                "  print(\"big\")",
                "else",
                "  print(\"small\")",
                "endif",
                "if x == 2 then print(\"then\")",
                "iff x == 1",
                "  print(\"iff\")",
                "endif",
                "iff x == 2",
                "  print(\"wrong\")",
                "elseiff x == 3",
                "  print(\"elseiff\")",
                "endif",
                "string w = \"\"",
                "int i = 0",
                "while i < 5",
                "  i = i + 1",
                "  int v = i",
                "  if i == 3 then continue",
                "  w = w + i",
                "endwhile",
                "print(w)",
                "string f = \"\"",
                "for int j = 0 to 10 step 3",
                "  if j > 6 then break",
                "  f = f + j + \",\"",
                "endfor",
                "for int k = 3 to 1 step -1",
                "  int m = k",
                "  f = f + k",
                "endfor",
                "print(f)",
                "string o = \"\"",
                "for int p = 1 to 2",
                "  for int q = 1 to 3",
                "    if p == 2 && q == 2 then break",
                "    o = o + p + q",
                "  endfor",
                "endfor",
                "for int e = 1 to 2",
                "endfor",
                "print(o)");
            // x is 2, and the expected output shows iff and elseiff running their bodies when the
            // test is false. iff x == 1 prints "iff"; iff x == 2 is skipped, and elseiff x == 3
            // prints "elseiff". The while loop skips 3 to give "1245". The step-3 loop breaks at
            // 9, giving "0,3,6,", and the downward loop adds "321". The inner break leaves only
            // the inner loop, so p = 2 still prints "21". Redeclaring v and m on each pass and
            // running an empty loop body must not raise an error.
            Assert.Equal(new[] { "two", "small", "then", "iff", "elseiff", "1245", "0,3,6,321", "11121321" }, printed);
        }

        [Fact]
        public void FunctionsTakeParametersRecurseAndChangeGlobals()
        {
            string[] printed = ScriptRunner.Run(new BasicIO(),
                "int calls = 0",
                "func add(int x, int y)",
                "  calls = calls + 1",
                "  return x + y",
                "endfunc",
                "function fact(int n)",
                "  if n <= 1 then return 1",
                "  return n * fact(n - 1)",
                "endfunction",
                "int r = add(4, 5)",
                "print(r + 1, \" \", add(1, 2) * 2, \" \", fact(5), \" \", calls)");
            // add(4, 5) + 1 gives 10, add(1, 2) * 2 gives 6 and fact(5) gives 120. calls reaches 2
            // because the function updates the global variable.
            Assert.Equal(new[] { "10 6 120 2" }, printed);
        }

        [Fact]
        public void HostSharesVariablesAndFunctionsWithTheScript()
        {
            var host = new BasicIO();
            host.setScriptVar("n", 4);
            ScriptRunner.Run(host,
                "func twice(int v)",
                "  return v * 2",
                "endfunc",
                "n = twice(n)");
            // The host's 4 goes through the script function and comes back wrapped as RSObject
            // holding 8.
            Assert.Equal(8, ((RSObject)host.getScriptVar("n")).getObject());
            Assert.True(host.ContainScriptFunction("twice"));
            // Only functions defined by the script count; built-ins such as print do not.
            Assert.False(host.ContainScriptFunction("print"));
            Assert.Equal(14, ((RSObject)host.callScriptFunction("twice", new List<object> { new RSObject(7) })).getObject());
        }

        [Fact]
        public void RunStopsAtAReturnAndContGoesOn()
        {
            var host = new BasicIO();
            host.Load(new[] { "int a = 1", "return a + 1", "a = 10", "return a" }, 1);
            // Run stops at the first return with 2. cont goes on from the next line, sets a to 10
            // and returns it at the second return.
            Assert.Equal(2, ((RSObject)host.Run()).getObject());
            Assert.Equal(10, ((RSObject)host.cont()).getObject());
        }

        [Fact]
        public void LoadLineAddsLinesAndResetClearsThem()
        {
            var host = new BasicIO();
            host.LoadLine("int a = 3");
            host.LoadLine("print(a * a)");
            // LoadLine appends, so both lines run in order and print 3 * 3.
            Assert.Equal(new[] { "9" }, ScriptRunner.Capture(() => host.Run()));

            host.Reset();
            // Reset drops variables as well as lines.
            Assert.Null(host.getScriptVar("a"));
            host.LoadLine("print(\"again\")");
            Assert.Equal(new[] { "again" }, ScriptRunner.Capture(() => host.Run()));
        }

        [Fact]
        public void AScriptErrorIsReportedAndTheHostGoesOn()
        {
            var host = new BasicIO();
            host.Load(new[] { "int a = 1", "print(a)", "b = missing + 1", "print(\"not reached\")" }, 1);
            object result = "unset";
            string[] printed = ScriptRunner.Capture(() => result = host.Run());

            // A failing line makes Run return null instead of throwing. Output printed before the
            // error stays, the error text is printed too, and later lines do not run.
            Assert.Null(result);
            Assert.Equal("1", printed[0]);
            Assert.Contains("不支持的扩展: missing", string.Join("\n", printed));
            Assert.DoesNotContain("not reached", printed);
            Assert.Contains("不支持的扩展: missing", host.GetError()[0]);
            // The second error entry holds the line number: the third loaded line, counted from 1
            // as passed to Load.
            Assert.Equal("3", host.GetError()[1]);
            // The context marks the failing line between "> " and " <".
            Assert.Contains("> b = missing + 1 <", host.GetContext());

            host.Reset();
            host.Load(new[] { "func bad(int x)", "  return missing", "endfunc", "bad(7)" }, 1);
            ScriptRunner.Capture(() => host.Run());
            // A function that fails does not leave its parameter behind as a global variable.
            Assert.Null(host.getScriptVar("x"));

            host.Reset();
            host.Load(new[] { "for int i = 0 to 2" }, 1);
            // A for without endfor makes Run return null.
            ScriptRunner.Capture(() => Assert.Null(host.Run()));
        }
    }
}
