/*
 * Splits one line of script text into typed tokens. setString installs a character array and
 * resets the cursor. Each nextToken call scans on from the lookahead character c, fills the public
 * ttype and value fields and returns ttype; pushBack makes the next call replay that token instead
 * of scanning. Words are looked up in a static keyword table built by the first constructor call,
 * and other identifiers are classed by the character right after them. The TOK_ and OP_ constants
 * are aliases of the TT_ codes, and characters with no code come back as their own character
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace rough
{
    public class LexAnn
    {
        #region constant
        public const int TT_WORD = 9000;
        public const int TT_INTEGER = 9001;
        public const int TT_DOUBLE = 9002;
        public const int TT_EOF = 9003;
        public const int TT_EOL = 9004;
        public const int TT_STRING = 9005;
        public const int TT_FUNC = 9006;
        public const int TT_ARRAY = 9007;
        public const int TT_NULL = 9008;
        public const int TT_BOOL = 9040;
        public const int TT_MEMBER_EXPRESSTION = 9042;
        public const int TT_FUNCTION_EXPRESSION = 9043;

        public const int TT_BREAK = 9044;
        public const int TT_CONTINUE = 9045;
        

        public const int TT_IF = 9009;
        public const int TT_EIF = 9010;
        public const int TT_IFF = 9038;
        public const int TT_ELSE = 9011;
        public const int TT_THEN = 9012;
        public const int TT_ELSIF = 9013;
        public const int TT_ELSIFF = 9039;


        public const int TT_DEFFUNC = 9014;
        public const int TT_EDEFFUNC = 9015;

        public const int TT_WHILE = 9016;
        public const int TT_EWHILE = 9017;

        public const int TT_FOR = 9046;
        public const int TT_EFOR = 9047;

        public const int TT_TO = 9048;
        public const int TT_STEP = 9049;

        public const int TT_DEFINT = 9018;
        public const int TT_DEFSTRING = 9019;
        public const int TT_DEFDOUBLE = 9020;
        public const int TT_DEFOBJECT = 9021;

        public const int TT_RETURN = 9022;

        public const int TT_DEFBOOL = 9041;

        public const int TT_PLUS = 9023;
        public const int TT_MINUS = 9024;
        public const int TT_MULT = 9025;
        public const int TT_DIV = 9026;
        public const int TT_MOD = 9027;
        public const int TT_LAND = 9028;
        public const int TT_LOR = 9029;
        public const int TT_LEQ = 9030;
        public const int TT_LNEQ = 9031;
        public const int TT_LGR = 9032;
        public const int TT_LLS = 9033;
        public const int TT_LGRE = 9034;
        public const int TT_LLSE = 9035;
        public const int TT_NOT = 9036;
        public const int TT_EQ = 9037;

        /// <summary>
        /// TOK_UNDEF (0) is the marker NextToken loops on until a branch assigns a type; no TT_
        /// code is 0, so any real token ends the loop.
        /// </summary>
        public const int TOK_UNDEF = 0;
        public const int TOK_ID = TT_WORD;
        public const int TOK_INT = TT_INTEGER;
        public const int TOK_DBL = TT_DOUBLE;
        public const int TOK_STR = TT_STRING;
        public const int TOK_BOOL = TT_BOOL;
        public const int TOK_NC = TT_NULL;
        public const int TOK_FUNC_CALL = TT_FUNC;
        public const int TOK_ARRAY = TT_ARRAY;
        public const int TOK_MEMBER = TT_MEMBER_EXPRESSTION;
        public const int TOK_EOL = TT_EOL;
        public const int TOK_EOF = TT_EOF;

        public const int TOK_COND_IF = TT_IF;
        public const int TOK_COND_IFF = TT_IFF;
        public const int TOK_THEN = TT_THEN;
        public const int TOK_ELSE = TT_ELSE;
        public const int TOK_ELSEIF = TT_ELSIF;
        public const int TOK_ELSEIFF = TT_ELSIFF;
        public const int TOK_ENDIF = TT_EIF;
        public const int TOK_WHILE = TT_WHILE;
        public const int TOK_ENDWHILE = TT_EWHILE;
        public const int TOK_FOR = TT_FOR;
        public const int TOK_ENDFOR = TT_EFOR;
        public const int TOK_TO = TT_TO;
        public const int TOK_STEP = TT_STEP;
        public const int TOK_BREAK = TT_BREAK;
        public const int TOK_CONTINUE = TT_CONTINUE;
        public const int TOK_FUNC = TT_DEFFUNC;
        public const int TOK_ENDFUNC = TT_EDEFFUNC;
        public const int TOK_RETURN = TT_RETURN;

        public const int TOK_DEF_INT = TT_DEFINT;
        public const int TOK_DEF_STR = TT_DEFSTRING;
        public const int TOK_DEF_DBL = TT_DEFDOUBLE;
        public const int TOK_DEF_BOOL = TT_DEFBOOL;
        public const int TOK_DEF_NC = TT_DEFOBJECT;

        /// <summary>
        /// The TT_ and TOK_ names for equality and assignment are crossed: TOK_ASSIGN is TT_EQ
        /// (9037, a single '='), while TOK_EQ is TT_LEQ (9030, '==').
        /// </summary>
        public const int TOK_ASSIGN = TT_EQ;
        public const int TOK_EQ = TT_LEQ;
        public const int TOK_NE = TT_LNEQ;
        public const int TOK_GT = TT_LGR;
        public const int TOK_GE = TT_LGRE;
        public const int TOK_LT = TT_LLS;
        public const int TOK_LE = TT_LLSE;
        public const int TOK_ADD = TT_PLUS;
        public const int TOK_SUB = TT_MINUS;
        public const int TOK_MULTI = TT_MULT;
        public const int TOK_DIV = TT_DIV;
        public const int TOK_MOD = TT_MOD;
        public const int TOK_AND = TT_LAND;
        public const int TOK_OR = TT_LOR;
        public const int TOK_NOT = TT_NOT;
        /// <summary>
        /// These are plain character codes, the same values NextToken's default branch stores in
        /// ttype for '(', ')' and ','.
        /// </summary>
        public const int TOK_LPAREN = '(';
        public const int TOK_RPAREN = ')';
        public const int TOK_SEP = ',';

        /// <summary>
        /// Each OP_ value equals its TOK_ alias, which equals a TT_ code; for example, OP_EQ ==
        /// TOK_EQ == TT_LEQ == 9030.
        /// </summary>
        public const int OP_EQ = TOK_EQ;
        public const int OP_NE = TOK_NE;
        public const int OP_GT = TOK_GT;
        public const int OP_GE = TOK_GE;
        public const int OP_LT = TOK_LT;
        public const int OP_LE = TOK_LE;
        public const int OP_ADD = TOK_ADD;
        public const int OP_SUB = TOK_SUB;
        public const int OP_MULTI = TOK_MULTI;
        public const int OP_DIV = TOK_DIV;
        public const int OP_MOD = TOK_MOD;
        public const int OP_AND = TOK_AND;
        public const int OP_OR = TOK_OR;
        #endregion

        /// <summary>
        /// ttype and value describe the most recently scanned token. value is null for operators
        /// and punctuation, a string for words and string literals, and an int, double or bool for
        /// literals.
        /// </summary>
        public int ttype;
        public object value;
        /// <summary>
        /// pBack is a single flag, so only one token can be pushed back; calling pushBack twice
        /// still replays the token only once.
        /// </summary>
        private bool pBack = false;

        /// <summary>
        /// Uses reflection to find a public field whose name starts with "TT" and whose value
        /// equals ttype, giving text such as "TT_PLUS:" or "TT_WORD:x".
        /// </summary>
        public override string ToString()
        {
            System.Type t = base.GetType();
            int i = 0;
            string cs = "", s = "";
            System.Reflection.FieldInfo[] fs = t.GetFields();
            for (i = 0; i < fs.Length; i++)
            {
                System.Reflection.FieldInfo f = fs[i];
                try
                {
                    // Only TT_ names are checked, so the TOK_ and OP_ aliases never appear in the
                    // output, and TT_ codes are distinct, so at most one field matches.
                    if (f.Name.StartsWith("TT"))
                    {
                        object o = f.GetValue(null);
                        // Any field whose value cannot be converted to an int is skipped by the
                        // empty catch below.
                        if (o != null && ttype == Convert.ToInt32(o.ToString()))
                        {
                            cs = f.Name;
                        }
                    }

                }
                catch 
                { 
                }

            }

            if (cs != "")
            {
                s = cs + ":" + value;
            }
            else
            {
                // When no TT_ code matches, ttype is taken as a raw character code; for example,
                // 40 prints as "(:".
                s = Convert.ToString(Convert.ToChar(ttype)) + ":" + value;
            }


            return s;
        }
        #region parse function

        /// <summary>
        /// EOL (-1) is what getChar and peekChar return past the end of the line; it cannot equal a
        /// char value, since those run from 0 to 65535.
        /// </summary>
        private const int EOL = -1;

        /// <summary>
        /// A single word, number or string literal longer than MAX_LINE_LENGTH characters indexes
        /// past cBuf and throws IndexOutOfRangeException.
        /// </summary>
        private char[] cBuf;

        /// <summary>
        /// c holds the lookahead character not yet used by any token. It is 0 after setString,
        /// which NextToken treats as whitespace, so the first call starts by reading the first real
        /// character.
        /// </summary>
        private int c = 0;

        private char[] line;

        private int pos = 0;

        private int length = 0;

        private static int MAX_LINE_LENGTH = 1024;

        /// <summary>
        /// The keyword table is static and shared by every instance; it is filled only once, by
        /// whichever constructor runs first.
        /// </summary>
        private static IDictionary<Object, Object> wordToken;

        public LexAnn()
        {
            cBuf = new char[MAX_LINE_LENGTH];
            if (wordToken == null)
            {
                BuildStaticToken();
            }
        }

        public LexAnn(char[] firstLine) : this()
        {
            setString(firstLine);
        }

        /// <summary>
        /// Resets the cursor and lookahead but not pBack, so a pushBack made before the call still
        /// replays the old token.
        /// </summary>
        public void setString(char[] str)
        {
            length = str.Length;
            line = str;
            pos = 0;
            c = 0;
        }

        /// <summary>
        /// Returns the next character and advances pos; once pos reaches length it keeps returning
        /// EOL without advancing further.
        /// </summary>
        private int getChar()
        {

            if (pos < length) return line[pos++];
            else return EOL;
        }

        /// <summary>
        /// Because c has already been taken by getChar, offset 1 reads line[pos], the character
        /// just after c. For "a&gt;=b" with c at '&gt;', peekChar(1) returns '='.
        /// </summary>
        private int peekChar(int offset)
        {
            int pos2 = pos + offset - 1;
            if (pos2 >= length) return EOL;
            else return line[pos2];
        }

        /// <summary>
        /// Scans a new token unless a pushBack is pending, in which case it clears the flag and
        /// returns the unchanged ttype and value.
        /// </summary>
        public int nextToken()
        {

            if (pBack == false)
            {
                return NextToken();
            }
            else
            {
                pBack = false;
                return ttype;
            }
        }

        public void pushBack()
        {
            pBack = true;
        }

        /// <summary>
        /// Returns the whole current line, whatever the scan position.
        /// </summary>
        public string getLine()
        {
            return new string(line);
        }
        /// <summary>
        /// Loops until a branch sets ttype; whitespace leaves ttype undefined, so the loop reads
        /// on. Word and number branches set notEOF to false because their own loops already left c
        /// on the first character after the token. Every other branch relies on the getChar at the
        /// end to move past c.
        /// </summary>
        private int NextToken()
        {
            int cBufLength = 0;
            value = null;
            ttype = TOK_UNDEF;

            while (ttype == TOK_UNDEF)
            {
                bool notEOF = true;
                switch (c)
                {
                    case 0:
                    // 32 is space, 9 tab, 10 line feed and 13 carriage return; 0 is the initial
                    // state after setString.
                    case 32:
                    case 9:
                    case 10:
                    case 13:
                        break;
                    // At the end of the line, getChar keeps returning EOL, so every further call
                    // yields TT_EOL again.
                    case EOL:
                        ttype = TT_EOL;
                        break;
                    // An unquoted '#' starts a comment: moving pos to length makes the rest of the
                    // line unreadable, so this call and later ones return TT_EOL. A '#' inside
                    // quotes is handled by the string branch and never reaches here.
                    case '#':
                        pos = length; // invoke a EOL
                        ttype = TT_EOL;
                        break;
                    // Reads up to the closing quote or the end of the line, so an unterminated
                    // literal takes the rest of the line without an error. The closing quote is
                    // skipped by the getChar at the end of the loop.
                    case '"':
                        c = getChar();
                        while (c != EOL && c != '"')
                        {
                            if (c == '\\')
                            {
                                // peekChar(1) is the character after the backslash; a known escape
                                // appends its translation and consumes it with getChar.
                                switch (peekChar(1))
                                {
                                    case '"':
                                        cBuf[cBufLength++] = '"';
                                        getChar();
                                        break;
                                    case '\\':
                                        cBuf[cBufLength++] = '\\';
                                        getChar();
                                        break;

                                    case 'n':
                                        cBuf[cBufLength++] = '\n';
                                        getChar();
                                        break;
                                    case 't':
                                        cBuf[cBufLength++] = '\t';
                                        getChar();
                                        break;
                                    case 'r':
                                        cBuf[cBufLength++] = '\r';
                                        getChar();
                                        break;
                                    // For \s and any unknown escape, nothing is appended and the
                                    // next character is not consumed, so it is read below and kept
                                    // as it is; "\q" yields "q" and the backslash is dropped.
                                    case 's':
                                        break;
                                    default:

                                         break;

                                }
                            }
                            else
                            {
                                cBuf[cBufLength++] = (char)c;
                            }

                            c = getChar();
                        }
                        // value is the unescaped text, without the surrounding quotes.
                        value = new string(cBuf, 0, cBufLength);
                        ttype = LexAnn.TT_STRING;
                        break;
                    case 'A':
                    case 'B':
                    case 'C':
                    case 'D':
                    case 'E':
                    case 'F':
                    case 'G':
                    case 'H':
                    case 'I':
                    case 'J':
                    case 'K':
                    case 'L':
                    case 'M':
                    case 'N':
                    case 'O':
                    case 'P':
                    case 'Q':
                    case 'R':
                    case 'S':
                    case 'T':
                    case 'U':
                    case 'V':
                    case 'W':
                    case 'X':
                    case 'Y':
                    case 'Z':
                    case 'a':
                    case 'b':
                    case 'c':
                    case 'd':
                    case 'e':
                    case 'f':
                    case 'g':
                    case 'h':
                    case 'i':
                    case 'j':
                    case 'k':
                    case 'l':
                    case 'm':
                    case 'n':
                    case 'o':
                    case 'p':
                    case 'q':
                    case 'r':
                    case 's':
                    case 't':
                    case 'u':
                    case 'v':
                    case 'w':
                    case 'x':
                    case 'y':
                    case 'z':
                        // Only ASCII letters can start a word, while letters, digits and '_' can
                        // continue one; a leading '_' falls to the default branch as a raw
                        // character token.
                        while ((c >= 65 && c <= 90) ||
                                    (c >= 97 && c <= 122) ||
                                    (c >= 48 && c <= 57) ||
                                    c == '_')
                        {
                            cBuf[cBufLength++] = (char)c;
                            c = getChar();
                        }
                        notEOF = false;

                        value = new string(cBuf, 0, cBufLength);

                        // Order matters: keywords win first, so "if(" gives TT_IF, not TT_FUNC.
                        // After that, only the character right after the word decides: "foo(" is a
                        // function call, "foo[" an array, and "foo (" with a space a plain
                        // TT_WORD. "null" is a keyword, so its value stays the string "null".
                        if (wordToken.ContainsKey(value))
                        {
                            ttype = Convert.ToInt32(wordToken[value]);
                        }
                        else if (c == '(')
                        {
                            ttype = TT_FUNC;
                        }
                        else if (c == '[')
                        {
                            ttype = TT_ARRAY;
                        }
                        else if (value.Equals("true") || value.Equals("false"))
                        {
                            ttype = TT_BOOL;
                            value = bool.Parse(value.ToString());

                        }
                        else if (c == '.')
                        {
                            ttype = TT_MEMBER_EXPRESSTION;
                        }
                        else
                        {
                            ttype = TT_WORD;
                        }
                        break;
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':

                        // Digits and dots are gathered together, and any dot makes the number a
                        // double. "1.2.3" therefore reaches double.Parse and throws
                        // FormatException. An integer past int range, such as "99999999999",
                        // throws OverflowException from int.Parse. A leading '-' is a separate
                        // TT_MINUS token.
                        bool haveDeci = false;
                        while (c >= 48 && c <= 57 || c == '.')
                        {
                            if (c == '.') haveDeci = true;

                            cBuf[cBufLength++] = (char)c;
                            c = getChar();
                        }
                        notEOF = false;

                        string s = new string(cBuf, 0, cBufLength);
                        if (haveDeci)
                        {
                            ttype = TT_DOUBLE;
                            // Invariant culture keeps '.' as the decimal separator whatever the
                            // system locale.
                            value = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            ttype = TT_INTEGER;
                            value = int.Parse(s);
                        }
                        break;
                    case '+':
                        ttype = TT_PLUS;
                        break;
                    case '-':
                        ttype = TT_MINUS;
                        break;
                    case '*':
                        ttype = TT_MULT;
                        break;
                    case '/':
                        ttype = TT_DIV;
                        break;
                    case '%':
                        ttype = TT_MOD;
                        break;
                    case '>':
                        // For two-character operators, the second character is consumed here, and
                        // the getChar at the end of the loop then moves past it; ">=" gives
                        // TT_LGRE and a lone '>' gives TT_LGR.
                        if (peekChar(1) == '=')
                        {
                            getChar();
                            ttype = TT_LGRE;
                        }
                        else
                        {
                            ttype = TT_LGR;
                        }
                        break;
                    case '<':
                        if (peekChar(1) == '=')
                        {
                            getChar();
                            ttype = TT_LLSE;
                        }
                        else
                        {
                            ttype = TT_LLS;
                        }
                        break;
                    case '=':
                        if (peekChar(1) == '=')
                        {
                            getChar();
                            ttype = TT_LEQ;
                        }
                        else
                        {
                            ttype = TT_EQ;
                        }
                        break;
                    case '!':
                        if (peekChar(1) == '=')
                        {
                            getChar();
                            ttype = TT_LNEQ;
                        }
                        else
                        {
                            ttype = TT_NOT;
                        }
                        break;
                    // A single '|' or '&' has no code of its own and is returned as its character
                    // value (124 or 38).
                    case '|':
                        if (peekChar(1) == '|')
                        {
                            getChar();
                            ttype = TT_LOR;
                        }
                        else
                        {
                            ttype = c;
                        }
                        break;
                    case '&':
                        if (peekChar(1) == '&')
                        {
                            getChar();
                            ttype = TT_LAND;
                        }
                        else
                        {
                            ttype = c;
                        }
                        break;
                    case '.':
                        ttype = TT_MEMBER_EXPRESSTION;
                        break;
                    // Every other character, such as '(', ')', ',', '[' or ';', becomes a token
                    // whose ttype is its character code.
                    default:
                        ttype = c;
                        break;

                }
                if (notEOF) c = getChar();
            }


            return ttype;
        }

        /// <summary>
        /// Keys are strings matched exactly and case-sensitively, so "If" lexes as TT_WORD. "func"
        /// and "function" (and their end words) map to the same codes. "true" and "false" are
        /// absent here and handled in the word branch. Dictionary.Add would throw on a repeated
        /// keyword.
        /// </summary>
        private void BuildStaticToken()
        {
            wordToken = new Dictionary<object, object>();
            wordToken.Add("if", TT_IF);
            wordToken.Add("iff", TT_IFF);
            wordToken.Add("then", TT_THEN);
            wordToken.Add("endif", TT_EIF);
            wordToken.Add("else", TT_ELSE);
            wordToken.Add("elseif", TT_ELSIF);
            wordToken.Add("elseiff", TT_ELSIFF);
            wordToken.Add("while", TT_WHILE);
            wordToken.Add("endwhile", TT_EWHILE);
            
            wordToken.Add("for", TT_FOR);
            wordToken.Add("endfor", TT_EFOR);
            wordToken.Add("to", TT_TO);
            wordToken.Add("step", TT_STEP);
            wordToken.Add("break", TT_BREAK);
            wordToken.Add("continue", TT_CONTINUE);
            wordToken.Add("func", TT_DEFFUNC);
            wordToken.Add("endfunc", TT_EDEFFUNC);
            wordToken.Add("function", TT_DEFFUNC);
            wordToken.Add("endfunction", TT_EDEFFUNC);

            wordToken.Add("return", TT_RETURN);
            wordToken.Add("int", TT_DEFINT);
            wordToken.Add("string", TT_DEFSTRING);
            wordToken.Add("double", TT_DEFDOUBLE);
            wordToken.Add("object", TT_DEFOBJECT);
            wordToken.Add("bool", TT_DEFBOOL);
            wordToken.Add("null", TT_NULL);
            
        }

        #endregion
    }
}
