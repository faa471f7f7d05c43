/*
 * Interprets a line-based script read from a LineLoader. parse runs statements through LexAnn,
 * parseStmt sends each one to its handler, and ParseExpr builds an ETreeNode precedence tree that
 * evalETree reduces over RSObject values. Loops rerun by moving the loader back to their header
 * line. Loops and ifs skip the parts they do not run by scanning tokens forward to the matching
 * end keyword. A script function is only recorded when defined; a call runs its lines in a child
 * Parser that shares the loader, the function table and the top-level variables, and return
 * unwinds through RetException.
 */
using System;
using System.Collections.Generic;
using System.Text;
//内侵
using rough.introspection;

namespace rough
{
    /// <summary>
    /// One instance runs the top-level script and has gVars null. CallFunction builds a further
    /// instance for each script function call through the private constructor. While that call
    /// runs, the calling instance forwards its variable lookups to it through subParser.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Integer truth values. while and the int forms of &amp;&amp; and || treat any int other
        /// than FS_FALSE (0) as true, so -1 counts as true there.
        /// </summary>
        public const int FS_TRUE = 1;
        public const int FS_FALSE = 0;
        /// <summary>
        /// Every comparison, logical and ! result is an RSObject holding one of these bools, never
        /// an int.
        /// </summary>
        public const bool FS_N_TRUE = true;
        public const bool FS_N_FALSE = false;

        /// <summary>
        /// The same loader is handed to every child Parser of a function call. Its current line is
        /// the interpreter's position, so code that jumps to other lines has to put it back, as
        /// CallFunction does.
        /// </summary>
        private LineLoader code;
        /// <summary>
        /// Lexer for the current line only. GetNextToken and ResetTokens refill it from code
        /// whenever the line changes.
        /// </summary>
        private LexAnn tok;
        /// <summary>
        /// Last line, inclusive, that GetNextToken may move to; parse sets it from its to argument.
        /// </summary>
        private int maxLine;
        /// <summary>
        /// Local variables of this parser. At top level these are also the globals that every
        /// function call sees.
        /// </summary>
        private IDictionary<string, object> vars;
        /// <summary>
        /// Null for the top-level parser. In a function's parser it is the top-level parser's vars
        /// map object itself, so writes through it change the top-level variables.
        /// </summary>
        private IDictionary<string, object> gVars;
        /// <summary>
        /// Script functions by name, each a FuncEntry with its line range. The same map goes to
        /// every child Parser, so functions can call each other and themselves.
        /// </summary>
        private IDictionary<string, object> funcs;
        /// <summary>
        /// Supplies host variables, array entries and registered functions for names that are not
        /// script variables or script functions.
        /// </summary>
        private RScript host;

        /// <summary>
        /// Operator priority keyed by the OP_ constants and filled once by setPrio. It is static,
        /// so children built by the private constructor, which skips setPrio, use the table that
        /// the public constructor filled.
        /// </summary>
        private static IDictionary<object, object> opPrio;

        //返回值 函数的堆栈
        private object retVal;

        //作用域分析 返回 编号
        private int varDepth = 0;
        //作用域的添加顺序 可以理地按顺序地 删除 变量的名称
        private IDictionary<int, IList<string>> varDepthTable = new Dictionary<int, IList<string>>(10);
        //子解释器
        private Parser subParser;

        /*错误提示信息
         * [0] 错误信息
         * [1] 代码中实际的行数
         * [2] 当前行的代码
         * [3] 当前的标记
         * [4] local变量
         * [5] 全局变量
         */
        private string[] error;

        //for 语句中循环变量的名称
        private string temp_var_name = null;
        /// <summary>
        /// Top-level parser: empty locals and function table, no globals, and the static priority
        /// table built if this is the first Parser.
        /// </summary>
        public Parser(RScript h)
        {
            this.vars = new Dictionary<string, object>();
            this.gVars = null;
            this.funcs = new Dictionary<string, object>();
            this.host = h;
            setPrio();
        }
        /**
         * 复制一个版本
         * 作用域 全局变量 关键符号
         */
        private Parser(RScript h, IDictionary<string, object> l, IDictionary<string, object> g, IDictionary<string, object> f)
        {
            // The maps are kept by reference, not copied. l is the new call frame; g and f are
            // maps owned by the caller.
            this.vars = l;
            this.gVars = g;
            this.funcs = f;
            this.host = h;
        }

        /**
         * 用在动态的修改变量的状态
         */
        public IDictionary<string, object> Vars
        {
            get { return vars; }
            // Swapping the map leaves varDepthTable as it is, so a later RemoveDepth removes the
            // recorded names from whichever map is current then.
            set
            {
                this.vars = value;
            }
        }
        /**
         * 记录当前作用域中定义的局部变量
         */
        private void AddDepth(string name)
        {
            // Each depth number maps to the names declared while varDepth had that value, in
            // declaration order. Example: with varDepth 2, declaring a and then b gives
            // varDepthTable[2] = [a, b].
            IList<string> a = null;
            if (varDepthTable.ContainsKey(varDepth))
            {
                a = (IList<string>)varDepthTable[varDepth];
            }
            else
            {
                a = new List<string>(4);
                varDepthTable[varDepth] = a;
            }
            a.Add(name);
        }
        /**
         * 删除 作用域 中的局部变量
         */
        private void RemoveDepth()
        {
            // Removes every name recorded at the current depth through RemoveVar, which tries
            // locals before globals, then drops the list so the next round at this depth starts
            // empty. Nothing happens when nothing was declared at this depth. Callers decrement
            // varDepth themselves afterwards.
            if (varDepthTable.ContainsKey(varDepth))
            {
                //从当前的作用域里面删除
                IList<string> a = (IList<string>)varDepthTable[varDepth];
                foreach (string name in a)
                {
                    RemoveVar(name);
                }
                //当前的作用域没用
                varDepthTable.Remove(varDepth);
            }
        }

        /**
         * 如果是 复用的字符处理器 重置变量字典数据  但是不重置方法字典数据
         */
        public void Reset()
        {
            // gVars is null for the top-level parser, so only vars is cleared there; funcs keeps
            // earlier definitions callable.
            if (vars != null)
            {
                vars.Clear();
            }
            if (gVars != null)
            {
                gVars.Clear();
            }
        }
        //各个运算符的优先级
        private void setPrio()
        {
            // A higher number binds tighter: * / % at 20, + - at 10, comparisons at 5, && at 2 and
            // || at 1. Only the order of these values matters to ParseExpr. Example: a || b && c
            // groups as a || (b && c).
            if (opPrio == null)
            {
                opPrio = new Dictionary<object, object>();
                int prio_1 = 1;

                opPrio.Add(LexAnn.OP_OR, prio_1);


                int prio_2 = 2;

                opPrio.Add(LexAnn.OP_AND, prio_2);


                int prio_3 = 5;

                opPrio.Add(LexAnn.OP_EQ, prio_3);
                opPrio.Add(LexAnn.OP_NE, prio_3);
                opPrio.Add(LexAnn.OP_GT, prio_3);
                opPrio.Add(LexAnn.OP_GE, prio_3);
                opPrio.Add(LexAnn.OP_LT, prio_3);
                opPrio.Add(LexAnn.OP_LE, prio_3);

                int prio_4 = 10;
                opPrio.Add(LexAnn.OP_ADD, prio_4);
                opPrio.Add(LexAnn.OP_SUB, prio_4);

                int prio_5 = 20;
                opPrio.Add(LexAnn.OP_MULTI, prio_5);
                opPrio.Add(LexAnn.OP_DIV, prio_5);
                opPrio.Add(LexAnn.OP_MOD, prio_5);
            }

        }

        /**
         * 替换处理脚本的解析时
         *	where	code->LineLoader
         */
        public void setCode(LineLoader lineIn)
        {
            // Has to be called before parse. CallFunction hands its own loader to each child this
            // way.
            this.code = lineIn;
        }
        /**
        *	where	code->LineLoader
        *	use line number fix the range from to.
        */
        public object parse(int from, int to)
        {
            // Returns null at once when from is at or past the line count. Otherwise it runs lines
            // from through to, both included. It returns the value stored by a return, or by an
            // endfunc met as a statement, or null when the range ends.
            if (this.code.lineCount() <= from) return null;
            this.maxLine = to;
            code.setCurLine(from);
            // A fresh lexer is built on the first line, so the same parser can run a new range
            // afterwards.
            tok = new LexAnn(this.code.getLine());

            //读取第一个标记
            GetNextToken();

            // The loop ends only when GetNextToken reports TOK_EOF, which happens once the token
            // stream passes maxLine.
            while (tok.ttype != LexAnn.TOK_EOF)
            {
                // A RetException from any depth, inside loops and ifs included, ends this whole
                // parse with the value that parseReturn or parseFunctionEnd stored in retVal.
                try
                {
                    //执行当前的语句函数调用表达式
                    parseStmt();
                }
                catch (RetException)//是否是解析方法是退出方法
                {
                    //执行return的时候的函数调用 this.retVal
                    return this.retVal;
                }
                catch (Exception e)//抛出异常
                {
                    // Other exceptions, including the RSException from ParseError, go on to the
                    // caller.
                    throw e;
                }
                GetNextToken();
            }

            return null;
        }
        /**
             * 注意代码的排序 因为是 switch...case
             */
        private void parseStmt()
        {
            //按照标记去判断是什么语句
            switch (tok.ttype)
            {
                //变量的定义
                case LexAnn.TOK_DEF_INT:
                case LexAnn.TOK_DEF_STR:
                case LexAnn.TOK_DEF_DBL:
                case LexAnn.TOK_DEF_NC:
                case LexAnn.TOK_DEF_BOOL:
                    //定义之后函数调用表达式
                    parseVarDef();
                    break;
                case LexAnn.TOK_COND_IF:
                    parseIf();
                    break;
                case LexAnn.TOK_COND_IFF:
                    parseIff();
                    break;
                case LexAnn.TOK_WHILE:
                    parseWhile();
                    break;
                //for循环
                case LexAnn.TOK_FOR:
                    parseFor();
                    break;
                //从方法中退出
                case LexAnn.TOK_RETURN:
                    parseReturn();
                    break;
                //break循环结束
                case LexAnn.TOK_BREAK:
                    //忽略当前的行
                    break;
                // break and continue do nothing here and leave tok on their own token. The
                // enclosing loop or if tests tok right after parseStmt returns and reacts to it.
                case LexAnn.TOK_CONTINUE:
                    break;
                //定义方法
                case LexAnn.TOK_FUNC:
                    // A definition is only recorded and its body skipped; the body runs when the
                    // function is called.
                    parseFunctionDef();
                    break;
                //方法体的尽头
                case LexAnn.TOK_ENDFUNC:
                    // Reached when endfunc is met as a statement. It ends the current parse like a
                    // return of 1.
                    parseFunctionEnd();
                    break;
                case LexAnn.TOK_ENDIF:
                    // parseCommonIf and parseWhile consume their own endif and endwhile, so one
                    // met here has no opening statement. These are thrown directly, so the error
                    // array is not filled and no context is added.
                    throw new RSException("unexpected endif");
                case LexAnn.TOK_ENDWHILE:
                    throw new RSException("unexpected endwhile");
                case LexAnn.TOK_FUNC_CALL:

                    // A call used as a statement; its result is dropped.
                    ParseFunc();

                    break;
                //知道数组的位置 方式 “test[10]=12  
                case LexAnn.TOK_ARRAY:
                    parseArrayAssign();
                    break;
                //赋值语句
                case LexAnn.TOK_ID:
                    // A bare name starts an assignment. Declarations begin with a type keyword
                    // instead.
                    ParseAssign();
                    break;
                case LexAnn.TOK_EOL:
                    tok.nextToken();
                    break;
                case LexAnn.TOK_UNDEF:
                    //忽略不合法的标记
                    break;
                //对象的引用地址编辑
                case LexAnn.TOK_MEMBER:
                    // Member statements such as obj.field = x or obj.method(...) run for their
                    // effect, and the returned value is dropped.
                    ParseMemberExpression();
                    break;
                //到达代码的尽头 退出代码的执行
                case LexAnn.TOK_EOF:
                    break;
                default:
                    // ParseError throws, so an unexpected token stops the run.
                    ParseError("异常： 意外的标识符 " + tok);
                    break;
            }
        }


        /**
         * for (i=0,10)
         * ...
         * endfor
         */
        private void parseFor()
        {
            // startPos is the real loop counter; the script variable only receives a copy of it
            // each round. Assigning to the loop variable inside the body therefore does not change
            // how many rounds run.
            int startPos = 0;//开始的位置
            bool isOk = true;//是否继续循环
            int forLine;//for 开始的地方
            string temp_var_name = null;

            int toPos = 0;
            int addPos = 1;

            // Header form: for int i = start to end [step n]. parseVarDef declares i one
            // depth deeper, stops at "to" and leaves the name in the temp_var_name field. The
            // local copy keeps it from being overwritten by a nested for header. The body is
            // re-read from forLine + 1, so the header must fit on one line.
            forLine = code.getCurLine();
            //for 作用域++
            ++varDepth;

            //获取下一个标记 期待 赋值语句
            GetNextToken();
            //开始记录作用域
            parseStmt();
            //从作用域里面得到 变量名称
            temp_var_name = this.temp_var_name;

            //开始的赋值
            GetNextToken();

            // Any failure here, including a ParseError from the expressions, is replaced by the
            // one generic for error. Example: int i = 0 to 10 step 2 gives startPos 0,
            // toPos 10 and addPos 2.
            try
            {
                //当前的计算结果变量
                RSObject toObj = ParseExpr() as RSObject;
                //循环的结束值
                toPos = Convert.ToInt32(toObj.getObject());

                //循环变量
                RSObject startObj = GetVar(temp_var_name) as RSObject;
                //循环的开始值
                startPos = Convert.ToInt32(startObj.getObject());

                //计算 步长 的时候
                if (tok.ttype == (LexAnn.TOK_STEP))
                {
                    // Steps over the step keyword to its expression.
                    GetNextToken();
                    //步长的计算
                    RSObject stepObj = ParseExpr() as RSObject;
                    addPos = Convert.ToInt32(stepObj.getObject());
                }
            }
            catch
            {
                ParseError("错误：for的表达示出错");
            }
            //总的循环方式  先判断 再执行
            while (isOk)
            {
                // The loop runs until the counter passes the end in the direction of the step, and
                // the end value itself still runs. Example: 0 to 10 step 2 runs with 0, 2, 4, 6, 8
                // and 10, and 12 stops it. 10 to 0 with the default step 1 never runs the body.
                if (startPos > toPos && addPos > 0)
                {
                    isOk = false;
                }
                else
                {
                    // A negative step needs the counter at or above the end. Example: 10 to 0 step
                    // -5 runs with 10, 5 and 0, and -5 stops it.
                    if (startPos < toPos && addPos < 0) //存在的死循环
                    {
                        isOk = false;
                    }
                    else
                    {
                        //直到行数结束为止 之后是  endfor 
                        ++varDepth;
                        // Runs body statements up to endfor. break ends the whole loop, and
                        // continue ends only this round. A nested for consumes its own endfor
                        // during its skip scan, so that endfor does not stop this loop early.
                        while (tok.ttype != LexAnn.TOK_ENDFOR && tok.ttype != LexAnn.TOK_EOF)
                        {
                            parseStmt();
                            //退出循环了		  
                            if (tok.ttype == LexAnn.TOK_BREAK)
                            {
                                isOk = false;
                                break;
                            }
                            else if (tok.ttype == LexAnn.TOK_CONTINUE)
                            {
                                break;
                            }
                            GetNextToken();
                        }
                        // 每一轮结束时删除循环体里定义的局部变量
                        RemoveDepth();
                        // The names dropped just above would otherwise make AddVar reject the same
                        // declaration on the next round as already defined.
                        --varDepth;
                        //回到循环的起点
                        code.setCurLine(forLine + 1);
                        //读取新的Token
                        ResetTokens();
                    }
                }
                // This also runs on the round that stops the loop, so the variable ends one step
                // past the last value used. It is removed just below anyway.
                startPos += addPos;
                SetVar(temp_var_name, startPos);
            }
            //删除掉 循环变量
            RemoveVar(temp_var_name);
            //作用域--
            RemoveDepth();
            //作用域--
            --varDepth;

            // Back on the header line, as in parseWhile, so the skip steps over this "for" and
            // counts a nested for on the body's first line. Then skip to the matching endfor.
            code.setCurLine(forLine);
            ResetTokens();
            // depth counts for and endfor starting from the header. When it reaches 0, tok is on
            // this loop's endfor, and the last GetNextToken steps past it.
            int depth = 1;
            do
            {
                this.GetNextToken();
                if (tok.ttype == LexAnn.TOK_FOR) depth++;
                if (tok.ttype == LexAnn.TOK_ENDFOR) depth--;
                // ParseError throws, which ends the scan when the script runs out before endfor.
                if (tok.ttype == LexAnn.TOK_EOF) ParseError("错误：不能找到 endfor结束标记");
            } while (depth > 0);

            GetNextToken();
        }

        /**
         * 吸收标识符
         */
        private void parseVarDef()
        {
            //吸收标识符
            string vname;
            // type is the declaring keyword. It applies to every name in a list such as int a = 1,
            // b.
            int type = tok.ttype;
            RSObject tmpRSObj;
            do
            {
                GetNextToken();
                if (tok.ttype != LexAnn.TOK_ID)
                {
                    ParseError("把标识符做为变量名");
                }
                vname = (string)tok.value;
                switch (type)
                {
                    // Each name is first added with the default for its type: 0, an empty string,
                    // 0.0, false, or a newly constructed RSObject for the TOK_DEF_NC keyword.
                    // AddVar rejects a name that already exists in this map.
                    case LexAnn.TOK_DEF_INT:
                        tmpRSObj = new RSObject();
                        tmpRSObj.setObject(0);
                        AddVar(vname, tmpRSObj);
                        break;
                    case LexAnn.TOK_DEF_STR:
                        tmpRSObj = new RSObject();
                        tmpRSObj.setObject("");
                        AddVar(vname, tmpRSObj);
                        break;
                    case LexAnn.TOK_DEF_DBL:
                        tmpRSObj = new RSObject();
                        tmpRSObj.setObject(0d);
                        AddVar(vname, tmpRSObj);
                        break;
                    case LexAnn.TOK_DEF_NC:
                        AddVar(vname, new RSObject());
                        break;
                    case LexAnn.TOK_DEF_BOOL:
                        tmpRSObj = new RSObject();
                        tmpRSObj.setObject(false);
                        AddVar(vname, tmpRSObj);
                        break;
                }
                //判定初始化的内容呢？
                GetNextToken();
                // An initializer's value replaces the default through SetVar. The expression ends
                // at ',', at the end of the line, or at to in a for header.
                if (tok.ttype == (LexAnn.TOK_ASSIGN))
                {
                    GetNextToken();
                    //设置初速值
                    tmpRSObj = ParseExpr() as RSObject;
                    SetVar(vname, tmpRSObj);
                }
                else if (tok.ttype != (LexAnn.TOK_SEP) && tok.ttype != LexAnn.TOK_EOL)
                {
                    // Without an initializer the name has to be followed by ',' or the end of the
                    // line. A to right after the name is an error too, so a for header always
                    // needs an initial value.
                    ParseError("Expected ','");
                }
                //for 语句中的循环变量
                if (tok.ttype == LexAnn.TOK_TO)
                {
                    temp_var_name = vname;
                    break;
                }

            } while (tok.ttype != (LexAnn.TOK_EOL));//直到行结束
        }
        /**
        * if statement started.
        */
        private void parseIf()
        {
            // Runs the block when the condition is true.
            parseCommonIf(true);
        }
        // if FTLEX 1
        // create function "if()" to inlaid the script.
        private void parseIff()
        {
            // Same grammar as if, but the block runs when the condition is false.
            parseCommonIf(false);
        }

        /**
         * isIf is false is iff
         */
        private void parseCommonIf(bool isIf)
        {
            // Shared by if and iff. "if cond then stmt" on one line needs no endif. Otherwise the
            // block runs up to else, elseif, elseiff or endif.
            bool expVal;
            // depth counts open ifs while skipping: each if adds one and each endif takes one
            // away.
            int depth;
            // Set for the one-line form so that the block handling below is skipped.
            bool oneLineIf = false;//老的方式不需要这个变量
            GetNextToken();
            //If(计算表达示)
            object tmp = ParseExpr();
            // Only bool and int conditions are accepted. An int counts as true only above 0, so -1
            // is false here, unlike in while.
            if (tmp is RSObject) tmp = ((RSObject)tmp).getObject();
            if (tmp is bool) expVal = Convert.ToBoolean(tmp);
            else if (tmp is int)
            {
                expVal = Convert.ToInt32(tmp) > 0;
            }
            else
            {
                ParseError("If 表达示需要使用 Integer或者Boolean");
                return;
            }
            //1. 肯定要有 作用域
            //2. 在添加作用域的局部变量的顺序
            //3. 以++ -- 的形式 计数 作用域
            //4. 以 -- depth形式 计数 endIf If的嵌套关链

            varDepth++;
            // A then followed by more tokens on the same line is the one-line form. A then at the
            // end of its line starts an ordinary block that ends with endif.
            if (tok.ttype == (LexAnn.TOK_THEN))
            {
                GetNextToken();
                // In the test below, != binds tighter than ^, so it reads expVal ^ !isIf. That is
                // expVal for if and !expVal for iff. Example: iff 0 then x = 1 runs the
                // assignment.
                if (tok.ttype != (LexAnn.TOK_EOL))
                {
                    //判断条件为 if is true else if false
                    if (expVal ^ isIf != true) //if的条件满足
                    {
                        parseStmt();
                        // A break or continue is left in tok and the scope is dropped before
                        // returning, so the enclosing loop sees it right after parseStmt.
                        if (tok.ttype == LexAnn.TOK_BREAK || tok.ttype == LexAnn.TOK_CONTINUE)
                        {
                            //移除作用域
                            RemoveDepth();
                            varDepth--;
                            return;
                        }
                    }
                    else
                    {
                        //忽略掉所有的语句
                        while (tok.ttype != LexAnn.TOK_EOL)
                        {
                            // The statement not taken is passed over token by token to the end of
                            // the line without running.
                            GetNextToken();
                        }
                    }

                    oneLineIf = true;
                }
                //以行结束
            }
            //没有找到 then 之后的语句
            if (!oneLineIf)
            {
                //if的条件满足
                if (expVal ^ isIf != true)
                {
                    // Steps to the first token of the block. The loop stops at the first else,
                    // elseif, elseiff or endif on this level, because nested ifs consume their own
                    // endif.
                    GetNextToken();
                    while (tok.ttype != LexAnn.TOK_ELSE && tok.ttype != LexAnn.TOK_ELSEIF && tok.ttype != LexAnn.TOK_EOF && tok.ttype != LexAnn.TOK_ENDIF && tok.ttype != LexAnn.TOK_ELSEIFF)
                    {
                        parseStmt();
                        if (tok.ttype == LexAnn.TOK_BREAK || tok.ttype == LexAnn.TOK_CONTINUE)
                        {
                            //移除作用域
                            RemoveDepth();
                            varDepth--;
                            return;
                        }
                        GetNextToken();
                    }
                    //如果执行到了这里
                    if (tok.ttype == LexAnn.TOK_ELSE || tok.ttype == LexAnn.TOK_ELSEIF || tok.ttype == LexAnn.TOK_ELSEIFF)
                    {
                        // The taken branch has run, so everything up to the matching endif is
                        // skipped. A then followed by more tokens on its line marks a one-line if
                        // that has no endif, so its count is taken back. The token after then is
                        // pushed back so that the scan reads it again.
                        depth = 1;
                        do
                        {
                            GetNextToken();
                            if (tok.ttype == LexAnn.TOK_COND_IF) depth++;
                            if (tok.ttype == LexAnn.TOK_EOF) ParseError("错误：不能找到endif标记");
                            if (tok.ttype == LexAnn.TOK_ENDIF) depth--;
                            if (tok.ttype == LexAnn.TOK_THEN)
                            {
                                GetNextToken();
                                if (tok.ttype != LexAnn.TOK_EOL)
                                {
                                    depth--;
                                }
                                this.tok.pushBack();
                            }
                        } while (depth > 0);
                        //ifend,iff
                        GetNextToken();
                    }
                    else
                    {
                        // Steps past the endif that ended the block.
                        GetNextToken();
                    }
                }
                else
                {
                    //忽略到endif的作用域位置
                    depth = 1;
                    // Condition failed. Skip to the matching endif, or stop at an else, elseif or
                    // elseiff on this if's own level (depth 1). Branch words of nested ifs
                    // are passed over.
                    do
                    {
                        GetNextToken();
                        if (tok.ttype == LexAnn.TOK_COND_IF) depth++;
                        if (tok.ttype == LexAnn.TOK_EOF) ParseError("错误：不能找到endif标记");
                        if (tok.ttype == LexAnn.TOK_ENDIF) depth--;
                        // The depth == 1 test runs after the if and endif counts for the same
                        // token have been applied.
                        if ((tok.ttype == LexAnn.TOK_ELSE || tok.ttype == LexAnn.TOK_ELSEIF || tok.ttype == LexAnn.TOK_ELSEIFF)
                                && depth == 1) depth--;
                        // Same correction for one-line ifs as in the taken branch above.
                        if (tok.ttype == LexAnn.TOK_THEN)
                        {
                            GetNextToken();
                            if (tok.ttype != LexAnn.TOK_EOL)
                            {
                                depth--;
                            }
                            this.tok.pushBack();
                        }
                    } while (depth > 0);
                    //判定为 else 中的内容
                    if (tok.ttype == LexAnn.TOK_ELSE)
                    {
                        // The two reads step over else and the token after it, which is the end of
                        // the line when else stands alone. The else block therefore starts on the
                        // next line.
                        GetNextToken();
                        GetNextToken();
                        while (tok.ttype != LexAnn.TOK_ENDIF)
                        {
                            parseStmt();
                            if (tok.ttype == LexAnn.TOK_BREAK || tok.ttype == LexAnn.TOK_CONTINUE)
                            {
                                //移除作用域
                                RemoveDepth();
                                varDepth--;
                                return;
                            }
                            GetNextToken();
                        }
                        // Steps past the endif that closes the else block.
                        GetNextToken();
                    }
                    //中间的语句
                    else if (tok.ttype == LexAnn.TOK_ELSEIF)
                    {
                        // elseif runs as a new if starting at the current token, so it reads its
                        // own condition and consumes the shared endif. This call then only drops
                        // its own scope.
                        parseIf();
                    }
                    else if (tok.ttype == LexAnn.TOK_ELSEIFF)
                    {
                        parseIff();
                    }
                    else
                    {
                        // The scan stopped on this if's endif; step past it.
                        GetNextToken();
                    }
                }
            }
            //移除作用域
            RemoveDepth();
            // The scope opened after the condition covers every branch, so names declared in any
            // branch are dropped here.
            varDepth--;
        }

        private void parseWhile()
        {
            int exprVal;
            bool setPos = true;
            // One scope covers the whole loop, and declarations in the body are recorded at this
            // depth.
            varDepth++;

            // whileLine is the header line. Each round reloads it so that the condition is
            // evaluated again.
            int whileLine = code.getCurLine();
            while (setPos)
            {
                // Steps from the while keyword to the condition, both on the first round and after
                // ResetTokens.
                GetNextToken();

                //计算表达式

                object tmp = ParseExpr();
                // Any int other than FS_FALSE runs the body, so -1 counts as true here.
                if (tmp is int) exprVal = (int)tmp;
                else
                {
                    if (tmp is RSObject) tmp = ((RSObject)tmp).getObject();
                    if (tmp is bool) exprVal = Convert.ToBoolean(tmp) ? FS_TRUE : FS_FALSE;
                    else if (tmp is int)
                    {
                        exprVal = (int)tmp;
                    }
                    else
                    {
                        ParseError("错误：表达示应该为Integer或者是Boolean");
                        return;
                    }
                }
                if (exprVal == FS_FALSE)
                {
                    setPos = false;
                }
                else
                {
                    // Steps past the end of the condition to the first token of the body.
                    GetNextToken();
                    while (tok.ttype != LexAnn.TOK_ENDWHILE && tok.ttype != LexAnn.TOK_EOF)
                    {
                        //递归执行
                        parseStmt();
                        // break stops the loop; continue ends only this round.
                        if (tok.ttype == LexAnn.TOK_BREAK)
                        {
                            setPos = false;
                            break;
                        }
                        else if (tok.ttype == LexAnn.TOK_CONTINUE)
                        {
                            break;
                        }
                        GetNextToken();
                    }
                    // 每一轮结束时删除循环体里定义的局部变量
                    RemoveDepth();
                    //回到循环的起点
                    code.setCurLine(whileLine);

                    // tok restarts at the first token of the header, which the next round's first
                    // GetNextToken steps over.
                    ResetTokens();
                }
            }

            //-- while 作用域
            RemoveDepth();
            varDepth--;
            // Scans from where the loop stopped, either the end of the condition or the break, to
            // the matching endwhile. Nested while and endwhile pairs are counted so that their
            // endwhile does not end the scan.
            int depth = 1;
            do
            {
                GetNextToken();
                if (tok.ttype == LexAnn.TOK_WHILE) depth++;
                if (tok.ttype == LexAnn.TOK_ENDWHILE) depth--;
                if (tok.ttype == LexAnn.TOK_EOF) ParseError("错误：不能找到 endwhile结束标记");
            } while (depth > 0);
            // Steps past endwhile.
            GetNextToken();
        }

        private void parseReturn()
        {
            // The value is the whole expression after return. RetException then unwinds every loop
            // and if to the nearest parse, which returns retVal.
            GetNextToken();
            retVal = ParseExpr();
            throw new RetException();
        }

        private void parseFunctionDef()
        {
            // Records the function without running it. startLine is the func line and endLine the
            // line where endfunc is found, so a call runs only the lines strictly between them.
            FuncEntry entry = new FuncEntry();

            entry.startLine = code.getCurLine();

            GetNextToken();
            object tmp;
            //方法名称
            string name, pName;

            // The name has to lex as TOK_FUNC_CALL, the same token kind a call uses.
            if (tok.ttype != LexAnn.TOK_FUNC_CALL)
            {
                ParseError("Expected function start identifier");
            }

            name = (string)tok.value;


            GetNextToken();

            //参数的定义
            if (tok.ttype != LexAnn.TOK_LPAREN)
            {
                ParseError("Expected (");
            }

            GetNextToken();

            // Each parameter is a type keyword followed by a name, with ',' between parameters. A
            // call binds arguments by position in paramNames, so f(int a, int b) records [a, b] in
            // that order.
            while (tok.ttype != LexAnn.TOK_RPAREN)
            {
                tmp = null;
                if (tok.ttype == LexAnn.TOK_DEF_INT)
                {
                    tmp = 0;
                }
                else if (tok.ttype == LexAnn.TOK_DEF_STR)
                {
                    tmp = "";
                }
                else if (tok.ttype == LexAnn.TOK_DEF_DBL)
                {
                    tmp = 0;//double 类型
                }
                else if (tok.ttype == LexAnn.TOK_DEF_BOOL)
                {
                    tmp = false;
                }
                else if (tok.ttype == LexAnn.TOK_DEF_NC)
                {
                    tmp = new RSObject();
                }
                else
                {
                    ParseError("未找到的类型");
                }


                GetNextToken();

                if (tok.ttype != LexAnn.TOK_ID)
                {
                    ParseError("Expected function parameter name identifier");
                }

                pName = (string)tok.value;
                entry.paramNames.Add(pName);
                entry.param[pName] = tmp;

                GetNextToken();
                if (tok.ttype == LexAnn.TOK_SEP) GetNextToken();
            }

            // The body is scanned up to endfunc without running. A nested func keyword is an
            // error, so definitions cannot nest.
            while (tok.ttype != LexAnn.TOK_ENDFUNC && tok.ttype != LexAnn.TOK_EOF)
            {
                GetNextToken();
                if (tok.ttype == LexAnn.TOK_FUNC) ParseError("节点方法");
            }
            entry.endLine = code.getCurLine();

            // Steps past endfunc. The entry is stored last, so a later definition with the same
            // name replaces the earlier one.
            GetNextToken();

            funcs[name] = entry;
        }
        private void parseFunctionEnd()
        {
            // 1 is the value a caller receives when endfunc runs as a statement.
            retVal = 1;
            throw new RetException();
        }

        private void parseArrayAssign()
        {
            // The form is name[index] = value. The two reads step over the name and the opening
            // bracket, the index expression stops at the closing bracket, and the next read
            // reaches '='.
            string name = (string)tok.value;
            GetNextToken();
            GetNextToken();
            object offset = ParseExpr();
            GetNextToken();

            if (tok.ttype != LexAnn.TOK_ASSIGN)
            {
                ParseError("不是赋值 '='");
            }
            else
            {
                GetNextToken();
                object value = ParseExpr();
                try
                {
                    // Arrays are held by the host. Its failure message becomes a ParseError with
                    // the line context.
                    host.setVarEntry(name, offset, value);
                }
                catch (Exception e)
                {
                    ParseError(e.Message);
                }
            }
        }

        private void ParseAssign()
        {
            // Assigns to a script variable when HasVar finds it. Otherwise the value goes to the
            // host as a host variable.
            string name = Convert.ToString(tok.value);
            GetNextToken();

            if (tok.ttype != LexAnn.TOK_ASSIGN)
            {
                ParseError("赋值 '='");
            }
            else
            {
                GetNextToken();
                object value = ParseExpr();
                if (HasVar(name))
                {
                    SetVar(name, value);
                }
                else
                {
                    //如果要赋值的变量在方法上下文中找不到
                    try
                    {

                        // A null offset marks a plain host variable rather than an array element.
                        host.setVarEntry(name, null, value);
                    }
                    catch (Exception e)
                    {
                        ParseError(e.Message);
                    }
                }

            }
        }

        private int GetPrio(int op)
        {
            // Operator nodes store their token type, so each operator token type has to equal its
            // OP_ key here. A type missing from the table throws KeyNotFoundException.
            return Convert.ToInt32(opPrio[op]);
        }

        // ! on an operand or a group: a bool is negated, an int or double is true only when it
        // is 0, and any other type is an error.
        private object NotValue(object retVal)
        {
            // Convert.ToInt32 rounds a double, so 0.4 counts as 0: !0.4 gives true and !0.6 gives
            // false.
            RSObject tmpFSObj = retVal as RSObject;
            object v = tmpFSObj.getObject();
            if (v is int || v is double)
            {
                if (Convert.ToInt32(v) == FS_FALSE)
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (v is bool)
            {
                if (Convert.ToBoolean(v))
                {
                    return new RSObject(FS_N_FALSE);
                }
                else
                {
                    return new RSObject(FS_N_TRUE);
                }
            }
            else
            {
                string tt = retVal.GetType().Name;
                if (retVal is RSObject) tt = " FSObject类型：  " + ((RSObject)retVal).getNullClass().Name;
                ParseError("异常：类型比较错误 " + tt);
            }
            return retVal;
        }

        /**
        ####################################################
        #						表达式的执行部分 		   #
        ####################################################
        */
        private object ParseExpr()
        {
            // curNode is the node attached last; after the loop the root is found by climbing
            // parent links. needSetVal makes operands and operators alternate.
            ETreeNode curNode = null;//当前的节点值

            bool finished = false;

            object retVal = null;

            // isMinus and notExpr mark a prefix - or ! seen where an operand was expected. Each
            // applies only to the next operand or parenthesized group.
            bool isMinus = false;//是否为负值
            bool notExpr = false;

            bool needSetVal = true;

            // The loop advances with tok.nextToken, not GetNextToken, so an expression never
            // continues past the end of its line.
            while (!finished)
            {
                //递归的标记
                switch (tok.ttype)
                {
                    case LexAnn.TOK_ID:
                    case LexAnn.TOK_INT:
                    case LexAnn.TOK_STR:
                    case LexAnn.TOK_FUNC_CALL:
                    case LexAnn.TOK_DBL:
                    case LexAnn.TOK_ARRAY:
                    case LexAnn.TOK_NC:
                    case LexAnn.TOK_MEMBER:
                    case LexAnn.TOK_BOOL:
                        // An operand directly after another operand is an error.
                        if (!needSetVal)
                        {
                            ParseError("不符合的操作符");
                        }
                        else
                        {
                            //判断当前的结果
                            retVal = null;
                            ETreeNode valNode = new ETreeNode();
                            valNode.type = ETreeNode.E_VAL;

                            switch (tok.ttype)
                            {
                                case LexAnn.TOK_INT:
                                    {
                                        RSObject tmpFSObj = new RSObject();
                                        tmpFSObj.setObject(tok.value);
                                        retVal = tmpFSObj;
                                        break;
                                    }
                                case LexAnn.TOK_DBL:
                                    {
                                        RSObject tmpFSObj = new RSObject();
                                        tmpFSObj.setObject(tok.value);
                                        retVal = tmpFSObj;
                                        break;
                                    }
                                case LexAnn.TOK_FUNC_CALL:
                                    {
                                        //如果查找到是方法的 话
                                        string fname = (string)tok.value;
                                        // Moves to the opening parenthesis. ParseCallFunc leaves
                                        // tok on the closing one, which this loop's nextToken
                                        // steps over. A result that is not an RSObject is wrapped
                                        // in one.
                                        GetNextToken(); //进入方法解析方法
                                        object tmpFSObj = ParseCallFunc(fname);
                                        retVal = tmpFSObj is RSObject ? tmpFSObj : new RSObject(tmpFSObj);
                                        break;
                                    }
                                case LexAnn.TOK_ARRAY:
                                    {
                                        string fname = (string)tok.value;
                                        // Steps over the name and the opening bracket. The index
                                        // expression stops on the closing bracket, which this loop
                                        // then steps over.
                                        GetNextToken();
                                        GetNextToken();
                                        object offsetVal = ParseExpr();
                                        try
                                        {
                                            retVal = host.getVarEntry(fname, offsetVal);
                                        }
                                        catch (Exception e)
                                        {
                                            ParseError(e.Message);
                                        }
                                        break;
                                    }
                                case LexAnn.TOK_ID:

                                    // Script variables come first. Any other name is asked of the
                                    // host, and a host failure becomes a ParseError.
                                    if (HasVar((string)tok.value))
                                    {
                                        retVal = GetVar((string)tok.value);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            retVal = host.getVarEntry((string)tok.value, null);
                                        }
                                        catch (Exception e)
                                        {
                                            ParseError(e.Message);
                                        }
                                    }

                                    break;
                                case LexAnn.TOK_STR:
                                    {
                                        RSObject tmpFSObj = new RSObject();
                                        tmpFSObj.setObject(tok.value);
                                        retVal = tmpFSObj;
                                        break;
                                    }
                                case LexAnn.TOK_NC:
                                    {
                                        // The null literal is an RSObject holding null. Among the
                                        // operators, == and != handle a null payload.
                                        retVal = new RSObject(null);
                                        break;
                                    }
                                case LexAnn.TOK_BOOL:
                                    {
                                        RSObject tmpFSObj = new RSObject();
                                        tmpFSObj.setObject(tok.value);
                                        retVal = tmpFSObj;
                                        break;
                                    }

                                case LexAnn.TOK_MEMBER:
                                    {
                                        //引用
                                        retVal = ParseMemberExpression();
                                        // ParseMemberExpression leaves tok on the token after the
                                        // member chain. Unless that token is the end of the line,
                                        // it is pushed back so the loop's nextToken reads it again
                                        // instead of skipping it.
                                        if (tok.ttype != LexAnn.TOK_EOL)
                                        {
                                            tok.pushBack();
                                        }
                                        break;
                                    }
                            }
                            // ! is applied before -, and both act on the single operand just read.
                            if (notExpr)
                            {
                                retVal = NotValue(retVal);
                                notExpr = false;
                            }

                            if (isMinus)
                            {
                                RSObject tmpFSObj = retVal as RSObject;
                                object v = tmpFSObj.getObject();
                                if (v is int)
                                {
                                    // Unary minus works only on int and double; negating any other
                                    // payload is an error.
                                    retVal = new RSObject(-Convert.ToInt32(v));
                                }
                                else if (v is double)
                                {
                                    retVal = new RSObject(-Convert.ToDouble(v));
                                }
                                else
                                {
                                    ParseError("异常：当前类型不能使用 -运算符");
                                }
                                isMinus = false;
                            }
                            valNode.value = retVal;
                            // A value becomes the left child of an operator that has no left child
                            // yet, otherwise its right child. Example: in 1 + 2, 1 starts as the
                            // root, + takes 1 as its left child, and 2 becomes the right child of
                            // +.
                            if (curNode != null)
                            {
                                if (curNode.left == null)
                                {
                                    curNode.left = valNode;
                                    valNode.parent = curNode;
                                    curNode = valNode;
                                }
                                else if (curNode.right == null)
                                {
                                    curNode.right = valNode;
                                    valNode.parent = curNode;
                                    curNode = valNode;
                                }
                            }
                            else
                            {
                                curNode = valNode;
                            }
                            needSetVal = false;
                        }
                        break;
                    case LexAnn.TOK_ADD:
                    case LexAnn.TOK_SUB:
                    case LexAnn.TOK_MULTI:
                    case LexAnn.TOK_DIV:
                    case LexAnn.TOK_NOT:
                    case LexAnn.TOK_EQ:
                    case LexAnn.TOK_NE:
                    case LexAnn.TOK_GT:
                    case LexAnn.TOK_GE:
                    case LexAnn.TOK_LT:
                    case LexAnn.TOK_LE:
                    case LexAnn.TOK_MOD:
                    case LexAnn.TOK_AND:
                    case LexAnn.TOK_OR:
                        // Where an operand is expected, - and ! act as prefixes and any other
                        // operator is an error.
                        if (needSetVal)
                        {
                            if (tok.ttype == LexAnn.TOK_SUB)
                            {
                                isMinus = true;
                            }
                            else if (tok.ttype == LexAnn.TOK_NOT)
                            {
                                notExpr = true;
                            }
                            else
                            {
                                ParseError("意外的表达式");
                            }
                        }
                        else
                        {
                            // A new operator node is placed by priority. When it binds no tighter
                            // than the operator above, it takes over that subtree, which keeps
                            // equal priorities grouped left to right; otherwise it takes the last
                            // operand as its left child. Example: 1 - 2 - 3 builds (1 - 2) - 3 =
                            // -4, while 1 + 2 * 3 builds 1 + (2 * 3) = 7.
                            ETreeNode opNode = new ETreeNode();
                            opNode.type = ETreeNode.E_OP;
                            opNode.value = tok.ttype;
                            if (curNode.parent != null)
                            {
                                int curPrio = GetPrio(tok.ttype);
                                // Climb over every operator that binds at least as tight, so
                                // 1 + 2 * 3 > 6 groups as (1 + 2 * 3) > 6.
                                while (curNode.parent.parent != null && GetPrio(Convert.ToInt32(curNode.parent.parent.value)) >= curPrio)
                                {
                                    curNode = curNode.parent;
                                }
                                int upPrio = GetPrio(Convert.ToInt32(curNode.parent.value));
                                // The operator above, with everything under it, becomes the left
                                // child of the new node, and the new node takes that operator's
                                // place under its parent.
                                if (curPrio <= upPrio)
                                {
                                    opNode.parent = curNode.parent.parent;
                                    opNode.left = curNode.parent;
                                    if (curNode.parent.parent != null)
                                    {
                                        curNode.parent.parent.right = opNode;
                                    }
                                    curNode.parent.parent = opNode;
                                    curNode = opNode;
                                }
                                else
                                {
                                    // The new node binds tighter. It replaces the last operand as
                                    // the right child of the operator above and takes that operand
                                    // as its own left child.
                                    curNode.parent.right = opNode;
                                    opNode.left = curNode;
                                    opNode.parent = curNode.parent;
                                    curNode.parent = opNode;
                                    curNode = opNode;
                                }
                            }
                            else
                            {
                                // First operator: the single operand so far becomes its left
                                // child, and the operator becomes the root.
                                opNode.left = curNode;
                                curNode.parent = opNode;
                                curNode = opNode;
                            }
                            // An operand has to come next.
                            needSetVal = true;
                        }
                        break;
                    case LexAnn.TOK_LPAREN:
                        // The inner ParseExpr stops on the closing parenthesis through its default
                        // case, and this loop's nextToken steps past it. The group's value becomes
                        // a single operand node, so priority never regroups it.
                        GetNextToken();
                        retVal = ParseExpr();
                        if (notExpr)
                        {
                            retVal = NotValue(retVal);
                            notExpr = false;
                        }
                        RSObject tmp3 = retVal as RSObject;
                        object temp = tmp3.getObject();
                        //取反
                        if (isMinus)
                        {
                            if (temp is int)
                            {
                                retVal = new RSObject(-Convert.ToInt32(temp));
                            }
                            else if (temp is double)
                            {
                                retVal = new RSObject(-Convert.ToDouble(temp));
                            }
                            else
                            {
                                ParseError("不是一元运算符 -");
                            }
                            isMinus = false;
                        }
                        ETreeNode valNode2 = new ETreeNode();
                        valNode2.value = retVal;
                        valNode2.type = ETreeNode.E_VAL;
                        if (curNode != null)
                        {
                            if (curNode.left == null)
                            {
                                curNode.left = valNode2;
                                valNode2.parent = curNode;
                                curNode = valNode2;
                            }
                            else if (curNode.right == null)
                            {
                                curNode.right = valNode2;
                                valNode2.parent = curNode;
                                curNode = valNode2;
                            }
                        }
                        else
                        {
                            curNode = valNode2;
                        }
                        needSetVal = false;
                        break;
                    // to and step end the expression so that a for header can read its bounds.
                    // Every other unlisted token, such as ',', ')' or the end of the line, ends it
                    // through the default case.
                    case LexAnn.TOK_TO:
                    case LexAnn.TOK_STEP://终结当前的计算
                        finished = true;
                        break;
                    default:

                        finished = true;
                        break;

                }
                if (!finished)
                {
                    tok.nextToken();
                }
            }
            // An expression without any operand is an error. ParseError throws, so curNode is not
            // null below.
            if (curNode == null) ParseError("表达式错误");
            while (curNode.parent != null)
            {
                curNode = curNode.parent;
            }
            // Literals and operator results come back as RSObject values; a variable operand comes
            // back as it is stored.
            return evalETree(curNode);
        }
        //在脚本中处理点语法
        private RSObject ParseMemberExpression()
        {
            // tok holds the variable name. The variable has to be an RSObject found through
            // GetVar, or the member access is an error. The two reads step past the name and the
            // dot to the first member name.
            string tmpStr = (string)tok.value;
            RSObject rsObj = GetVar(tmpStr) as RSObject;
            if (rsObj != null)
            {
                //跳过变量名称到 .
                GetNextToken();
                GetNextToken();
                return CallMemberExpression(rsObj);
            }
            else
            {
                ParseError("表达式错误");
                return null;
            }
        }


        private RSObject CallMemberExpression(RSObject ob)
        {
            // The token after the member name decides the action. Another member continues the
            // chain on this property's value, '=' assigns to the member and returns null, '('
            // calls a method, and anything else reads the property. Example: p.pos.x = 3 reads pos
            // from p and then sets x on it to 3.
            string mName = (string)tok.value;
            //判定为方法 还是变量
            GetNextToken();
            if (tok.ttype == LexAnn.TOK_MEMBER)
            {
                RSObject tmpFSObj = IntrospectorBase.GetProperty(ob, mName);
                if (tmpFSObj == null)
                {
                    ParseError("表达式错误:" + ob.ToString() + "." + mName);
                }

                //再往前走一步 ..检查表达示的正确性
                GetNextToken();
                return CallMemberExpression(tmpFSObj);
            }
            else if (tok.ttype == (LexAnn.TOK_ASSIGN))//结束
            {
                //进入赋值语句
                GetNextToken();
                RSObject value = ParseExpr() as RSObject;
                SetMemberExpressionValue(ob, mName, value);
                return null;
            }
            else if (tok.ttype == LexAnn.TOK_LPAREN)
            {
                //调用方法
                return CallFunctionExpression(ob, mName);
            }
            else if (tok.ttype == LexAnn.TOK_EOL)
            {
                // Reading the property does not move tok, so the caller sees the token that
                // follows the member name.
                return IntrospectorBase.GetProperty(ob, mName);
            }
            else
            {
                //读取属性 并返回
                return IntrospectorBase.GetProperty(ob, mName);
            }
        }
        //用户操作
        public void SetMemberExpressionValue(RSObject ob, string name, RSObject value)
        {
            // Public; it performs the same write that obj.member = value performs in a script.
            IntrospectorBase.SetProperty(ob, name, value);
        }

        //以"，" 表达示 为结束标记
        private RSObject CallFunctionExpression(RSObject ob, string mName)
        {
            //参数列表
            IList<RSObject> paramList = new List<RSObject>(4);

            RSObject param;
            //到括号里面去了
            do
            {
                // Arguments are read as in ParseCallFunc. Each read moves past '(' or ',', a ')'
                // straight away means no arguments, and each argument is one expression. The read
                // after the loop steps past ')'.
                GetNextToken();
                //参数为 () 空的情况
                if (tok.ttype == (LexAnn.TOK_SEP))//表达示中参数的个数
                {
                    GetNextToken();
                }
                else if (tok.ttype == (LexAnn.TOK_RPAREN))
                {
                    break;
                }
                //表达示的形式 在 ( )内部的表达式
                param = ParseExpr() as RSObject;
                paramList.Add(param);
            } while (tok.ttype == LexAnn.TOK_SEP);//循环 计算所有的参数
            //到下一个语句
            GetNextToken();


            // A member after the closing parenthesis calls the next method on this call's result,
            // so a.b(1).c(2) runs b and then c on b's result. The first read reaches the next
            // method name and the second its opening parenthesis.
            if (tok.ttype == LexAnn.TOK_MEMBER) // *调用由自选方法*
            {
                RSObject returnValue = IntrospectorBase.GetMethodValue(ob, mName, paramList);
                GetNextToken();
                string method2 = (string)tok.value;
                GetNextToken();
                return CallFunctionExpression(returnValue, method2);
            }
            else if (tok.ttype == LexAnn.TOK_EOL || tok.ttype == LexAnn.TOK_RPAREN || tok.ttype == LexAnn.TOK_STEP)
            {
                // Every other ending returns the method's result. tok is left on the token after
                // ')', which callers such as ParseExpr push back or test.
                return IntrospectorBase.GetMethodValue(ob, mName, paramList);
            }
            else
            {
                return IntrospectorBase.GetMethodValue(ob, mName, paramList);
            }



        }
        /**
         * 调用的时候存在的问题
         */
        private void ParseFunc()
        {
            // tok holds the function name. The read moves to '(' and ParseCallFunc reads the
            // arguments from there.
            string fname = (string)tok.value;
            GetNextToken();//这里要是的是 （
            ParseCallFunc(fname);

        }

        private object ParseCallFunc(string name)
        {
            // Collects argument values up to ')' and leaves tok on it. Example: f(1, 2) reads 1,
            // stops on ',', loops, reads 2 and stops on ')'. f() breaks at once with an empty
            // list.
            IList<object> param = new List<object>(4);

            RSObject value;
            do
            {
                GetNextToken();
                //没有参数的情况
                if (tok.ttype == (LexAnn.TOK_SEP))
                {
                    GetNextToken();
                }
                else if (tok.ttype == LexAnn.TOK_RPAREN)
                {
                    break;
                }
                // Each argument is one expression ending at ',' or ')'.
                value = ParseExpr() as RSObject;

                param.Add(value);
            } while (tok.ttype == LexAnn.TOK_SEP);
            return CallFunction(name, param);
        }

        /**
         * 表达式中含有自定义的变量
         * 1. 注册的方法  2. 嵌入 脚本的方法
         */
        public object CallFunction(string name, IList<object> param)
        {
            //当前  脚本 中寻找方法
            if (funcs.ContainsKey(name))
            {
                // funcs is checked first, so a script function hides a host function with the same
                // name.
                FuncEntry entry = (FuncEntry)funcs[name];
                if (param == null) param = new List<object>();
                // The argument count has to match; extra or missing arguments stop the run.
                if (entry.paramNames.Count != param.Count)
                {
                    ParseError("预期的 " + entry.paramNames.Count + " 参数个数, 实际个数: " + param.Count);
                }

                //curVars 为栈帧记录
                IDictionary<string, object> curVars = new Dictionary<string, object>();
                // Arguments bind by position: the i-th value goes to the i-th name in paramNames.
                for (int i = 0; i < entry.paramNames.Count; i++)
                {
                    curVars[entry.paramNames[i]] = param[i];
                }
                Parser sub;
                // The child's globals are always the top-level variables. A call from top level
                // passes vars, and a call from inside a function passes that function's gVars, so
                // a function never sees its caller's locals.
                if (gVars == null)
                {
                    sub = new Parser(host, curVars, vars, funcs);
                }
                else
                {
                    sub = new Parser(host, curVars, gVars, funcs);
                }
                // The caller's line is saved because the child moves the shared loader.
                int curLine = code.getCurLine();
                sub.setCode(code);
                //子函数执行
                Parser tmpSub = this.subParser;
                // While the child runs, HasVar, GetVar and SetVar on this parser go to the child.
                // The previous subParser is restored afterwards, so nested calls unwind in order.
                this.subParser = sub;
                try
                {
                    // Runs only the lines strictly between func and endfunc. The result is the
                    // returned value, or null when the body ends without a return.
                    return sub.parse(entry.startLine + 1, entry.endLine - 1);
                }
                finally
                {
                    // 出错时也要恢复调用者的子解释器和行号
                    this.subParser = tmpSub;
                    code.setCurLine(curLine);
                }
            }
            else
            //调用宿主注册的方法
            {
                try
                {
                    // Host functions receive the argument list as built, holding the values
                    // ParseExpr produced. A host exception becomes a ParseError.
                    return host.callFunctionEntry(name, param);
                }
                catch (Exception e)
                {
                    ParseError(" 本地方法调用出错:" + e.Message);
                }
            }
            return null;
        }

        private void GetNextToken()
        {
            // Only the end-of-line token moves the loader to the next line. maxLine is inclusive:
            // parse(3, 5) reads lines 3, 4 and 5 and then yields TOK_EOF.
            if (tok.ttype == LexAnn.TOK_EOL)
            {
                //这里判定超出了最大行数为界限
                if (code.getCurLine() < maxLine)
                {
                    code.setCurLine(code.getCurLine() + 1);
                    tok.setString(code.getLine());
                    tok.nextToken();
                }
                else
                {
                    // Past maxLine the token is set to TOK_EOF without reading anything. That ends
                    // parse and every statement loop that checks for TOK_EOF.
                    tok.ttype = LexAnn.TOK_EOF;
                }

            }
            else
            {
                tok.nextToken();
            }
        }

        private void ParseError(string s)
        {
            // Fills the array that GetError returns and then always throws, so the return
            // statements that follow its calls are never reached.
            this.error = new string[6];
            this.error[0] = s;
            // The reported line is the loader's StartLine added to the current line index.
            this.error[1] = (code.getCurLine() + code.StartLine).ToString();
            this.error[2] = code.getLineAsString();
            this.error[3] = tok.ToString();
            this.error[4] = vars.ToString();
            // error[5] stays null for the top-level parser and is empty when there are no globals.
            if (gVars != null) this.error[5] = gVars.Count > 0 ? gVars.ToString() : "";
            s = "\n\t" + s + "\n" + GetContext();
            throw new RSException(s);
        }

        public string GetContext()
        {
            // Shows two lines before and two after the current line, with the current one marked
            // by > and <. Then come the token and the locals, and the globals only when there are
            // any.
            int lineNo = code.getCurLine();
            string context = "\t\t at line:" + (code.getCurLine() + code.StartLine) + " ";
            if (lineNo > -1)
            {
                context = context + "\n\t\t\t  " + code.getLineAsString(lineNo - 2);
                context = context + "\n\t\t\t  " + code.getLineAsString(lineNo - 1);
                context = context + "\n\t\t\t> " + code.getLineAsString(lineNo) + " <";
                context = context + "\n\t\t\t  " + code.getLineAsString(lineNo + 1);
                context = context + "\n\t\t\t  " + code.getLineAsString(lineNo + 2);
                context = context + "\n\t\t 当前标记(current token):" + tok.ToString();
                context = context + "\n\t\t 本地变量(Variable dump): " + PrintVar(vars);
                if (gVars != null && gVars.Count > 0)
                {
                    context = context + "\n\t\t 全局变量（Globals）：" + gVars;
                }
            }
            else
            {
                // With no current line, only the lexer's own line is shown.
                context = context + "\n\t\t\t> " + tok.getLine() + " <";
            }
            return context;
        }

        private string PrintVar(IDictionary<string, object> vars)
        {
            // Writes each local as name:value followed by two spaces; each value prints through
            // its own ToString.
            StringBuilder sb = new StringBuilder();
            foreach (string key in vars.Keys)
            {
                sb.Append(key + ":" + vars[key] + "  ");
            }
            return sb.ToString();
        }
        /**
         * 赋值方法  参数中带有自定义的变量
         */
        public void AddVar(string name, object value)
        {
            // Declaring a name already present in this parser's locals is an error, even at
            // another depth. A global with the same name is shadowed instead, since lookups try
            // locals first.
            if (vars.ContainsKey(name))
            {
                ParseError("已经在当前的域内定义: " + name);
            }
            vars[name] = value;
            //先给本地计数器添加增量 ++
            AddDepth(name);
        }

        public void SetVar(string name, object val)
        {
            // A null value is an error. An RSObject holding null is not null, so the null literal
            // passes this test.
            if (val == null) ParseError("变量名为: " + name + " 空异常");
            //先判定方法参数列表 在判定变量列表
            if (subParser != null)
            {
                subParser.SetVar(name, val);
            }
            else
            {
                if (vars.ContainsKey(name))
                {
                    object a = vars[name];
                    //指定类型会因目前的类型与之不一至而产生 不兼容的类型
                    if (val.GetType() != a.GetType())
                    {
                        if (a is RSObject)
                        {
                            if (((RSObject)a).getObject() == null)
                            {
                                val = new RSObject(val);
                            }
                            else if (((RSObject)a).getObject().GetType() == val.GetType())
                            {
                                val = new RSObject(val);
                            }
                            else
                            {
                                ParseError("不兼容类型");
                            }

                        }
                        else
                        {
                            try
                            {
                                val = Convert.ChangeType(val, a.GetType(), null);
                            }
                            catch
                            {
                                ParseError("不兼容类型");
                            }
                        }



                    }
                    vars.Remove(name);
                    vars[name] = val;
                }
                else
                {
                    //子解释器无法决定的变量(子解释器是方法体)
                    if (gVars != null && gVars.ContainsKey(name))
                    {
                        object a = gVars[name];
                        // Globals get no conversion: the new value has to have exactly the stored
                        // type.
                        if (val.GetType() != a.GetType())
                        {
                            ParseError("不兼容类型");
                        }
                        else
                        {
                            gVars.Remove(name);
                            gVars[name] = val;
                        }
                    }
                    else
                    {
                        // An unknown name becomes a new local wrapped in RSObject and recorded at
                        // the current depth, so the enclosing block's RemoveDepth drops it.
                        vars[name] = new RSObject(val);
                        AddDepth(name);
                    }
                }
            }
        }

        private void ResetTokens()
        {
            // Restarts the lexer on the loader's current line and reads that line's first token.
            // Loops use it after moving the line back.
            tok.setString(code.getLine());
            tok.nextToken();
        }

        public bool HasVar(string name)
        {
            // Unlike GetVar, this never asks the host, so a host variable reads as absent here. At
            // top level only plain local names count; inside a function, a dotted name also counts
            // when its first part is a local.
            if (subParser != null) return subParser.HasVar(name);
            if (gVars == null)
            {
                return vars.ContainsKey(name);
            }
            else
            {
                //点语法
                if (containName(name))
                {
                    return true;
                }
                else
                {
                    return vars.ContainsKey(name) || gVars.ContainsKey(name);
                }
            }
        }

        //判定点语法的原则与 获取变量的值的鉴定
        private bool containName(string name)
        {
            // Tests only the part before the first '.', and a name without a dot is tested as it
            // is. Example: p.x is found when p is a local.
            string[] names = name.Split(new char[] { '.' });
            string oName = names[0];

            return vars.ContainsKey(oName);
        }
        /**
         * s.a.b.c;
         */
        private object processCallObject(string name)
        {
            // Example: s.a.b takes the local s, unwraps its RSObject and asks
            // IntrospectorBase.GetValue for a.b on the payload.
            string[] names = name.Split('.');
            string oName = names[0];//获取第一个  列:object.aa
            if (vars.ContainsKey(oName))
            {
                RSObject tmp = vars[oName] as RSObject;
                object fTemp = tmp.getObject();
                StringBuilder sb = new StringBuilder();
                for (int i = 1; i < names.Length; i++)
                {
                    sb.Append(names[i]);
                    if (i < names.Length - 1)
                    {
                        sb.Append(".");
                    }
                }
                return IntrospectorBase.GetValue(fTemp, sb.ToString());
            }
            else
            {
                ParseError("点语法出错，没这个变量:" + name);
                return null;
            }
        }

        public object GetVar(string name)
        {
            // Lookup order: the running function, then locals, a dotted name on a local, globals,
            // and finally the host. A host failure yields null here instead of an error.
            object rtV;
            if (subParser != null) rtV = subParser.GetVar(name);//委托到 具体执行的方法子解释器
            else
            {
                if (vars.ContainsKey(name))
                {
                    rtV = vars[name];
                }
                else
                {
                    if (containName(name))//val.xxx.aa
                    {
                        rtV = processCallObject(name);
                    }
                    else
                    {
                        if (gVars != null)
                        { //是不是变量呢
                            if (gVars.ContainsKey(name))
                            {
                                rtV = gVars[name];
                                return rtV;
                            }
                        }

                        try
                        { //属性名是否存在
                            rtV = host.getVarEntry(name, null);
                        }
                        catch
                        {
                            rtV = null;
                        }
                    }
                }
            }
            return rtV;
        }

        public void RemoveVar(string name)
        {
            // Removes the local if one exists, otherwise the global. A name in neither map is
            // ignored.
            if (vars.ContainsKey(name))
            {
                vars.Remove(name);
            }
            else
            {
                if (gVars != null && gVars.ContainsKey(name))
                {
                    gVars.Remove(name);
                }
            }
        }
        /**
         * eval/计算
         */
        private object evalETree(ETreeNode node)
        {
            object lVal;
            object rVal;
            // Evaluates left and then right before applying the operator, so both sides always
            // run, && and || included.
            if (node == null)
            {
                ParseError("不合理的表达式");
                return null;
            }
            if (node.type == ETreeNode.E_VAL)
            {
                return node.value;
            }
            else
            {
                lVal = evalETree(node.left);
                rVal = evalETree(node.right);
                // node.value holds the operator's token type, which is compared here with the OP_
                // constants.
                switch (Convert.ToInt32(node.value))
                {
                    case LexAnn.OP_ADD://+
                        return evalPlus(lVal, rVal);
                    case LexAnn.OP_SUB://-
                        return evalMinus(lVal, rVal);
                    case LexAnn.OP_MULTI://*
                        return evalMult(lVal, rVal);
                    case LexAnn.OP_DIV:///
                        return evalDiv(lVal, rVal);
                    case LexAnn.OP_EQ:// ==
                        return evalEq(lVal, rVal);
                    case LexAnn.OP_NE:// !=
                        return evalNEq(lVal, rVal);
                    case LexAnn.OP_GT:
                        return evalGr(lVal, rVal);
                    case LexAnn.OP_GE:
                        return evalGre(lVal, rVal);
                    case LexAnn.OP_LT:
                        return evalLs(lVal, rVal);
                    case LexAnn.OP_LE:
                        return evalLse(lVal, rVal);
                    case LexAnn.OP_MOD: // %
                        return evalMod(lVal, rVal);
                    case LexAnn.OP_AND: // &&
                        return evalAnd(lVal, rVal);
                    case LexAnn.OP_OR: // ||
                        return evalOr(lVal, rVal);
                }
                // An operator not listed above gives null.
                return null;
            }
        }
        /**
         * 从左往右计算
         */
        private object evalPlus(object lValR, object rValR)
        {
            // Both operands have to be RSObject values; their payloads decide the result type.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();
            //标记 +号 的左右值 此时将以类型的方式判定
            if (lVal is int && rVal is int)
            {
                return new RSObject(Convert.ToInt32(lVal) + Convert.ToInt32(rVal));
            }
            else if (lVal is double && rVal is double)
            {
                return new RSObject(Convert.ToDouble(lVal) + Convert.ToDouble(rVal));
            }
            else if (lVal is string || rVal is string)
            {
                // A string on either side concatenates through ToString in left-to-right order:
                // "n=" + 1 gives "n=1" and 1 + "a" gives "1a". Purely numeric pairs are already
                // handled by the earlier branches.
                return new RSObject(lVal.ToString() + rVal.ToString());
            }
            else if (lVal is double && rVal is int)
            {
                // Mixed int and double gives a double: 1 + 0.5 is 1.5.
                return new RSObject(Convert.ToDouble(lVal) + Convert.ToInt32(rVal));
            }
            else if (lVal is int && rVal is double)
            {
                return new RSObject(Convert.ToInt32(lVal) + Convert.ToDouble(rVal));
            }
            else
            {
                ParseError("使用错误的类型求和 +");
                return null;
            }
        }

        private object evalMinus(object lValR, object rValR)
        {
            // Numeric only, with no string form; mixed int and double gives a double.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();
            if (lVal is int && rVal is int)
            {
                return new RSObject(Convert.ToInt32(lVal) - Convert.ToInt32(rVal));
            }
            else if (lVal is double && rVal is double)
            {
                return new RSObject(Convert.ToDouble(lVal) - Convert.ToDouble(rVal));
            }
            else if (lVal is double && rVal is int)
            {
                return new RSObject(Convert.ToDouble(lVal) - Convert.ToInt32(rVal));
            }
            else if (lVal is int && rVal is double)
            {
                return new RSObject(Convert.ToInt32(lVal) - Convert.ToDouble(rVal));
            }
            else
            {
                ParseError("当前数据类型不能进行表达示计算: -");
                return null;
            }

        }

        private object evalMult(object lValR, object rValR)
        {
            // Numeric only; a double on either side gives a double, so 2 * 1.5 is 3.0.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();
            if (lVal is int && rVal is int)
            {
                return new RSObject(Convert.ToInt32(lVal) * Convert.ToInt32(rVal));
            }
            else if (lVal is double && rVal is double)
            {
                return new RSObject(Convert.ToDouble(lVal) * Convert.ToDouble(rVal));
            }
            else if (lVal is double && rVal is int)
            {
                return new RSObject(Convert.ToDouble(lVal) * Convert.ToInt32(rVal));
            }
            else if (lVal is int && rVal is double)
            {
                return new RSObject(Convert.ToInt32(lVal) * Convert.ToDouble(rVal));
            }
            else
            {
                ParseError("当前类型不能进行表达示计算: *");
                return null;
            }
        }

        private object evalMod(object lValR, object rValR)
        {
            // Ints only, and the sign follows the left operand: -7 % 3 is -1.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();
            if (lVal is int && rVal is int)
            {
                return new RSObject(Convert.ToInt32(lVal) % Convert.ToInt32(rVal));
            }
            else
            {
                ParseError("当前类型不能进行表达示计算: %");
                return null;
            }
        }

        private object evalAnd(object lValR, object rValR)
        {
            // Both sides have to be int or both bool; an int counts as true when it is not 0. The
            // result is a bool either way. Example: 2 && 3 gives true and 1 && 0 gives false.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();
            if (lVal is int && rVal is int)
            {
                bool tr = Convert.ToInt32(lVal) != FS_FALSE;
                bool tr1 = Convert.ToInt32(rVal) != FS_FALSE;
                if (tr && tr1)
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is bool && rVal is bool)
            {
                if (Convert.ToBoolean(lVal) && Convert.ToBoolean(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else
            {
                ParseError("当前数据类型不能进行表达示计算: &&");
                return null;
            }
        }

        private object evalOr(object lValR, object rValR)
        {
            // Same type rules as evalAnd. Example: 0 || 5 gives true.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();
            if (lVal is int && rVal is int)
            {
                bool tr = Convert.ToInt32(lVal) != FS_FALSE;
                bool tr1 = Convert.ToInt32(rVal) != FS_FALSE;
                if (tr || tr1)
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is bool && rVal is bool)
            {
                if (Convert.ToBoolean(lVal) || Convert.ToBoolean(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else
            {
                ParseError("当前数据类型不能进行表达示计算: ||");
                return null;
            }
        }

        private object evalDiv(object lValR, object rValR)
        {
            // int / int truncates, so 7 / 2 gives 3. A double on either side divides as double, so
            // 7 / 2.0 gives 3.5.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();
            if (lVal is int && rVal is int)
            {
                return new RSObject(Convert.ToInt32(lVal) / Convert.ToInt32(rVal));
            }
            else if (lVal is double && rVal is double)
            {
                return new RSObject(Convert.ToDouble(lVal) / Convert.ToDouble(rVal));
            }
            else if (lVal is double && rVal is int)
            {
                return new RSObject(Convert.ToDouble(lVal) / Convert.ToInt32(rVal));
            }
            else if (lVal is int && rVal is double)
            {
                return new RSObject(Convert.ToInt32(lVal) / Convert.ToDouble(rVal));
            }
            else
            {
                ParseError("当前数据类型不能进行表达示计算: /");
                return null;
            }
        }

        private object evalEq(object lValR, object rValR)
        {
            // int, double, string and bool pairs of the same type compare by value. Any other pair
            // uses Equals on the non-null side, so 1 == 1.0 is false because an int never equals a
            // double, and a value compared with null is false. Two null payloads reach the error
            // branch.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();

            if (lVal is int && rVal is int)
            {
                if (lVal.Equals(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is double && rVal is double)
            {
                if (lVal.Equals(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is String && rVal is String)
            {
                if (lVal.Equals(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (rVal is bool && lVal is bool)
            {
                if (rVal.Equals(lVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal != null)
            {
                if (lVal.Equals(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (rVal != null)
            {
                //这里涉及到 "" = null;
                if (rVal.Equals(lVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else
            {
                ParseError("当前数据类型不能进行表达示计算: ==");
                return null;
            }
        }

        private object evalLs(object lValR, object rValR)
        {
            // Accepts int, double and string pairs only. Strings use String.CompareTo, which
            // orders by the current culture.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();

            if (lVal is int && rVal is int)
            {
                if (Convert.ToInt32(lVal) < Convert.ToInt32(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is double && rVal is double)
            {
                if (Convert.ToDouble(lVal) < Convert.ToDouble(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is String && rVal is String)
            {
                if (((String)lVal).CompareTo((String)rVal) < 0)
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else
            {
                ParseError("当前数据类型不能进行表达示计算: <");
                return null;
            }
        }

        private object evalLse(object lValR, object rValR)
        {
            // Same pairs and string ordering as evalLs, and equal values give true.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();

            if (lVal is int && rVal is int)
            {
                if (Convert.ToInt32(lVal) <= Convert.ToInt32(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is double && rVal is double)
            {
                if (Convert.ToDouble(lVal) <= Convert.ToDouble(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is String && rVal is String)
            {
                if (((String)lVal).CompareTo((String)rVal) <= 0)
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else
            {
                ParseError("当前数据类型不能进行表达示计算: <=");
                return null;
            }
        }

        private object evalGr(object lValR, object rValR)
        {
            // Same pairs as evalLs. For strings, "b" > "a" is true.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();

            if (lVal is int && rVal is int)
            {
                if (Convert.ToInt32(lVal) > Convert.ToInt32(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is double && rVal is double)
            {
                if (Convert.ToDouble(lVal) > Convert.ToDouble(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is String && rVal is String)
            {
                if (((String)lVal).CompareTo((String)rVal) > 0)
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else
            {
                ParseError("当前数据类型不能进行表达示计算: >");
                return null;
            }
        }

        private object evalGre(object lValR, object rValR)
        {
            // Same pairs as evalLs, and equal values give true.
            object lVal = ((RSObject)lValR).getObject();
            object rVal = ((RSObject)rValR).getObject();

            if (lVal is int && rVal is int)
            {
                if (Convert.ToInt32(lVal) >= Convert.ToInt32(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is double && rVal is double)
            {
                if (Convert.ToDouble(lVal) >= Convert.ToDouble(rVal))
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else if (lVal is String && rVal is String)
            {
                if (((String)lVal).CompareTo((String)rVal) >= 0)
                {
                    return new RSObject(FS_N_TRUE);
                }
                else
                {
                    return new RSObject(FS_N_FALSE);
                }
            }
            else
            {
                ParseError("当前数据类型不能进行表达示计算: >=");
                return null;
            }
        }

        private object evalNEq(object lValR, object rValR)
        {
            // Negates evalEq, so it has the same type rules, including the error on two null
            // payloads.
            object eqVal = ((RSObject)evalEq(lValR, rValR)).getObject();
            if (Convert.ToBoolean(eqVal))
            {
                return new RSObject(FS_N_FALSE);
            }

            else
            {
                return new RSObject(FS_N_TRUE);
            }
        }

        public string[] GetError()
        {
            // Null until the first ParseError; each later error replaces the array.
            return this.error;
        }
        public bool ContainFunction(string name)
        {
            // Counts only script functions defined so far; host functions are not checked.
            return funcs.ContainsKey(name);
        }
    }

}
