/*
 * Holds script source as a list of char arrays, one per logical line, and serves them by index.
 * Both Load overloads feed AddLine, which joins physical lines ending in "..." into one logical
 * line and prints unbalanced quotes or parentheses to the console without rejecting the line.
 * Blank lines share one empty array, and a joined line takes a single entry, so later indices no
 * longer match source line numbers. curLine is an absolute position offset by startLine:
 * setCurLine adds the offset, and getCurLine and getLine subtract it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace rough
{
    public class LineLoader
    {
        public int StartLine
        {
            get {
                return startLine;
            }
        }

        private IList<char[]> lines;
        /// <summary>
        /// One shared empty array stands for every blank line, and it is also returned for
        /// out-of-range indices.
        /// </summary>
        private char[] emptyLine = new char[] { };
        private int curLine = 0;
        private int startLine = 0;
        private String forError = null;
        /// <summary>
        /// contLine gathers continued text until a line without a trailing "..." completes it.
        /// </summary>
        private string contLine = null;
        public LineLoader()
        {
            lines = new List<char[]>(200);
            curLine = 0;
        }

        /// <summary>
        /// The reader is disposed by the using block. Lines are numbered from 1 for error messages.
        /// A pending continuation left by a final "..." line is stored without CheckLine. Existing
        /// lines and startLine are kept, so repeated loads append.
        /// </summary>
        public void Load(StreamReader reader)
        {
            using (reader)
            {
                int currentLine = 1;
                string line = reader.ReadLine();
                while (line != null)
                {
                    AddLine(line, currentLine);
                    line = reader.ReadLine();
                    currentLine++;
                }
                reader.Close();
            }
            if (contLine != null)
            {
                lines.Add(contLine.ToCharArray());
                contLine = null;
            }
            curLine = 0;
        }

        /// <summary>
        /// 载入已事先打碎的代码文本
        /// </summary>
        public void Load(string[] lines,int startLine)
        {
            for (int i = 0; i < lines.Length; ++i)
            {
                AddLine(lines[i], i + 1);
            }
            if (contLine != null)
            {
                this.lines.Add(contLine.ToCharArray());
                contLine = null;
            }

            this.startLine = startLine;
        }

        /// <summary>
        /// Clears the lines and any pending continuation, but startLine keeps its value.
        /// </summary>
        public void Reset()
        {
            lines = new List<char[]>(200);
            curLine = 0;
            contLine = null;
        }

        #region support [...] multiline
        /// <summary>
        /// Example: "a = 1 + ..." followed by "2" gives one entry, "a = 1 + 2". The marker must be
        /// the last three characters, so trailing spaces after "..." stop the join. A blank line
        /// still adds emptyLine while a continuation is pending, so that entry lands before the
        /// joined line.
        /// </summary>
        public void AddLine(string s, int currentLine)
        {
            if (s.Trim() != "")
            {
                if (s.EndsWith("...") && !HasComment(s))
                {
                    if (contLine != null)
                    {
                        contLine += s.Substring(0, s.Length - 3);
                    }
                    else
                    {
                        contLine = s.Substring(0, s.Length - 3);
                    }

                }
                else
                {
                    if (contLine != null)
                    {
                        contLine += s;
                    }
                    else
                    {
                        contLine = s;
                    }

                    char[] content = contLine.ToCharArray();


                    CheckLine(content, currentLine);
                    lines.Add(content);

                    contLine = null;
                }
            }
            else
            {
                lines.Add(emptyLine);
            }
            
        }


        /// <summary>
        /// Looks for a '#' outside double-quoted text by skipping each quoted run; a quote preceded
        /// by a backslash does not close the run. For print("#") ... the '#' is quoted, so the
        /// result is false and the line still continues. An unclosed quote also gives false.
        /// </summary>
        private bool HasComment(string s)
        {

            while (s != "")
            {
                int index;
                if ((index = s.IndexOf('#')) == -1) return false;
                int quote = s.IndexOf('"');
                if (quote == -1 || index < quote)
                {
                    return true;
                }
                else
                {
                    bool inString = true;
                    while (inString)
                    {
                        s = s.Substring(quote + 1);
                        quote = s.IndexOf('"');
                        if (quote == -1) return false;   // 引号没有闭合，'#' 在字符串里
                        if (quote == 0 || s[quote - 1] != '\\')
                            inString = false;
                    }

                    s = s.Substring(quote + 1);
                }
            }
            return false;

        }

        #endregion

        /// <summary>
        /// Clamps n to the range 0 to Count - 1. With no lines, n becomes -1, because the
        /// lower-bound branch is not reached once the first test matches.
        /// </summary>
        public void setCurLine(int n)
        {
            if (n >= lines.Count)
            {
                n = lines.Count - 1;
            }
            else if (n < 0)
            {
                n = 0;
            }

            curLine = startLine + n;
        }

        public int getCurLine()
        {
            return curLine - StartLine;
        }

        public int lineCount()
        {
            return lines.Count;
        }

        /// <summary>
        /// No bounds check: an index outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        public char[] getLine()
        {
            return lines[curLine - startLine];
        }

        public String getLineAsString()
        {
            // A curLine of -1 returns forError instead of indexing the list.
            if (curLine == -1) return forError;

            return new String(lines[curLine - startLine]);
        }

        /// <summary>
        /// n is a raw list index, not offset by startLine, and out-of-range values give the shared
        /// empty line.
        /// </summary>
        private char[] getLine(int n)
        {
            if (n < 0 || n >= lines.Count) return emptyLine;   // 如果没有这一行，那返回空行
            return lines[n];
        }

        public string getLineAsString(int n)
        {

            if (n < 0 || n >= lines.Count)
                return "";


            return new String(lines[n]);
        }

        /// <summary>
        /// Counts '(' against ')' outside strings and stops at an unquoted '#'. Only the net count
        /// is checked, so ")(" passes while "f(a))" reports a mismatch. A quote preceded by a
        /// backslash does not open or close a string.
        /// </summary>
        private static void CheckLine(char[] chars, int currentLine)
        {
            bool inString = false;
            int braces = 0;
            if (chars != null)
            {
                for (int i = 0; i < chars.Length; ++i)
                {
                    if (chars[i] == '#' && !inString)
                    {
                        i = chars.Length;

                    }
                    else if (inString)
                    {
                        if (chars[i] == '"')
                        {
                            if (i >= 1)
                            {
                                if (chars[i - 1] != '\\')
                                {
                                    inString = false;
                                }
                            }
                            
                        }
                    }
                    else
                    {
                        if (chars[i] == '(')
                        {
                            ++braces;
                        }
                        else if (chars[i] == ')')
                        {
                            --braces;
                        }
                        else if (chars[i] == '"')
                        {
                            if (i == 0 || chars[i - 1] != '\\')
                            {
                                inString = true;
                            }
                        }

                    }
                }

                if (inString)
                {
                    Console.WriteLine(">引号匹配错误 \n出错的行数:" + currentLine + "\t"
                            + "出错的位置为:" + new string(chars) + "<");
                }

                if (braces != 0)
                {
                    Console.WriteLine(">括号匹配错误 \n出错的行数:" + currentLine + "\t"
                            + "出错的位置为:" + new string(chars) + "<");

                }
            }
        }
    }
}
