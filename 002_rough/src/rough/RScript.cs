/*
 * Hosts the script interpreter: RScript owns a Parser and the LineLoader holding code lines, loads
 * code, runs it from the start with Run, and resumes with cont. Variable reads, writes and
 * function calls go through setVarEntry, getVarEntry and callFunctionEntry, which try each
 * registered extension in registration order. When none answers, they fall back to RScript's own
 * GetVar, SetVar and callFunction. Those throw RSUnsupportedException unless a subclass overrides
 * them, as BasicIO does for callFunction with built-in printing, conversion, sleeping and
 * message-box functions. ETreeNode, also declared here, is a tree node with child and parent
 * links.
 */
namespace rough
{
    using System;
    using rough.error;
    using System.Collections.Generic;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Diagnostics;
    using rs.data;
    #region "eparser"
    /// <summary>
    /// Binary tree node with a back-link to its parent; value is untyped, so any payload fits.
    /// </summary>
    public class ETreeNode
    {
        public static int E_OP = 0;

        public int type;

        public object value = null;
        public ETreeNode left = null;
        public ETreeNode right = null;
        public ETreeNode parent = null;
        public static int E_VAL = 1;
 

        public override string ToString()
        {

            return "Type=" + type + " Value=" + value;

        }
    }
    #endregion

    public partial class RScript : IRSExtension, IRSVarExtension, IRSArrayExtension, IRSFunctionExtension
    {

        /// <summary>
        /// Built with this instance and given the same LineLoader, so code loaded through RScript
        /// is the code the parser runs.
        /// </summary>
        private Parser parser;


        private LineLoader code;
        /// <summary>
        /// Extensions in registration order; the dispatch methods cast each entry to IRSExtension.
        /// </summary>
        private IList<object> extensions;

        /**
         * 
         * @return return the interpreter
         */
        public Parser GetParser()
        {
            return parser;
        }

        public RScript()
        {
            parser = new Parser(this);
            code = new LineLoader();
            parser.setCode(code);
            extensions = new List<object>();
        }


        public void Load(string path)
        {
            // The file is decoded as GB2312 text.
            this.code.Load(new StreamReader(path, Encoding.GetEncoding("GB2312")));
        }

	/**
	 * 
	 * @param reader 代码的Reader用于加载
	 */
	public void Load(StreamReader reader){
		this.code.Load(reader);
	}

	/**
	 * 
	 * @param lines 加在的代码行
	 * @param startLine 第一行的首行
	 */
	public void Load(string[] lines, int startLine){
	
		this.code.Load(lines, startLine);
	}

	/**
	 * 加载一行脚本代码
	 * @param line 脚本的
	 */
	public void LoadLine(string line){
		this.code.AddLine(line, 0);
	}


	/**
	 * 
	 *reset
	 */
	public void Reset(){
		this.code.Reset();
		this.parser.Reset();
	}

	/**
	 * 运行全部代码
	 * @return Object return the last line value
	 */
	public object Run(){
		// Script errors are printed to the console and give a null result; IOException and any
		// other exception reach the caller.
		try {
			return this.parser.parse(0, this.code.lineCount()-1);
		}catch(IOException e){
			throw e;
		}catch(RSException e){
			Console.WriteLine(e);

		}
		return null;
	}



        /// <summary>
        /// Every registered extension is offered the write in order, so all of them receive it;
        /// one without variables, or one that throws an unsupported error, is passed over.
        /// </summary>
        public void setVarEntry(string name, object index, object value)
        {

            // Only when no extension took the write does it go to this.SetVar, which throws
            // RSUnsupportedException here.
            bool handled = false;

            for (int i = 0; i < extensions.Count; i++)
            {

                IRSExtension VarSetter = (IRSExtension)extensions[i];
                try
                {
                    // A plain write goes only to variable extensions and an indexed write only to
                    // array extensions.
                    if (index == null)
                    {
                        if (!(VarSetter is IRSVarExtension)) continue;
                        ((IRSVarExtension)VarSetter).SetVar(name, value);
                        handled = true;
                    }
                    else
                    {
                        if (!(VarSetter is IRSArrayExtension)) continue;
                        ((IRSArrayExtension)VarSetter).SetVar(name, index, value);
                        handled = true;

                    }

                }
                catch (RSUnsupportedException)
                {
                    continue;

                }


            }//end for;
        if (!handled)
        {

            this.SetVar(name, value);
        }

    }

    /**
     * 继续执行
     * @return return the last line value
     */
    public object cont(){
        // A current line of 0 means nothing has run yet, so the whole script runs; otherwise
        // parsing resumes at the line after the current one. Unlike Run, this resume path does not
        // catch RSException.
        if (this.code.getCurLine() == 0)
            return this.Run();
        else
            return this.parser.parse(this.code.getCurLine() + 1, this.code.lineCount() - 1);
    }
    public object getVarEntry(string name, object index)
    {
        // Unlike setVarEntry, the first extension that returns without throwing wins, even with
        // null; any exception, including the InvalidCastException from an extension lacking the
        // needed interface, moves on to the next. Example: with ArrayExtension registered, an
        // indexed read of an unknown element returns null from it and ends the search.
        for (int i = 0; i < extensions.Count; i++)
        {
            IRSExtension VarGetter = (IRSExtension)extensions[i];

            try
            {
                if (index == null)
                {
                    return ((IRSVarExtension)VarGetter).GetVar(name);

                }
                else
                {
                    return ((IRSArrayExtension)VarGetter).GetVar(name, index);

                }

            }
            catch
            {
                continue;
            }
        }
        if (index == null)
            return GetVar(name);
        else
            return GetVar(name, index);
    }

    /// <summary>
    /// RScript's own variable members refuse every name, so a lookup or write that no extension
    /// answers ends in RSUnsupportedException.
    /// </summary>
    public object GetVar(string name)
    {
        throw new RSUnsupportedException(name);
    }


    public object GetVar(string name, object index)
    {
        throw new RSUnsupportedException(name);
    }

    public void SetVar(string name, object value)
    {
        throw new RSUnsupportedException(name);
    }

    public void SetVar(string name, object index, object value)
    {
        throw new RSUnsupportedException(name);
    }

    public object callFunctionEntry(string name, IList<object> param)
    {

        // The first extension whose callFunction returns wins; an RSException, including
        // RSUnsupportedException, passes to the next extension, while any other exception is
        // rethrown and ends the search.
        for (int i = 0; i < extensions.Count; i++)
        {
            IRSExtension Extension = (IRSExtension)extensions[i];
            try
            {
                return Extension.callFunction(name, param);


            }
            catch (RSException)
            {
                continue;

            }
            catch (Exception e)
            {
                throw e;
            }




        }//end for;
        // Falls back to the virtual callFunction, which BasicIO overrides with its built-in
        // functions; this call is outside the try, so its exceptions reach the caller.
        return this.callFunction(name, param);

    }

    /**
     * 获取错误信息
     * @return 错误信息的数组
     */
    public string[] GetError()
    {
        return this.parser.GetError();
    }

    /**
     * 注册一个扩展
     * @param extension 注册扩展
     */
    public void RegisterExtension(IRSExtension extension)
    {
        // Parser-aware extensions receive the parser before being appended, so they hold it before
        // any dispatch reaches them.
        if (extension is IRSParserExtension)
            ((IRSParserExtension)extension).setParser(this.parser);
        this.extensions.Add(extension);
    }

    /**
     * 删除已经注册的扩展
     * @param extension 删除的扩展
     */
    public void unRegisterExtension(IRSExtension extension)
    {
        // Removes the first equal entry; an extension that was never registered is ignored without
        // error.
        this.extensions.Remove(extension);
    }

    public virtual object callFunction(string name, IList<object> paramList)
    {
        throw new RSUnsupportedException(name);
    }

    /**
     * 
     * @param name 变量名
     * @param value 变量的值
     */
    public void setScriptVar(string name, object value)
    {
        // Script-side variables and functions are reached directly through the parser, not through
        // the extension list.
        this.parser.SetVar(name, value);
    }

    /**
     * 
     * @param name 变量的名称
     * @return 变量的值
     */
    public object getScriptVar(string name)
    {
        return this.parser.GetVar(name);
    }

    /**
     * 
     * @param name 函数名
     * @param param 函数的传入参数，数组长度应该和这个函数的参数个数一致
     * @return 函数的返回值
     */
    public object callScriptFunction(string name, IList<object> param)
    {
        return this.parser.CallFunction(name, param);
    }


    /**
     * 
     * @param name 函数名
     */
    public bool ContainScriptFunction(string name)
    {
        return this.parser.ContainFunction(name);
    }

    /**
     * 
     * @return Paser的上下文
     */
    public string GetContext()
    {
        return this.parser.GetContext();
    }
    }


    /// <summary>
    /// RScript subclass that answers its own callFunction fallback with built-in functions, chosen
    /// by exact, case-sensitive name.
    /// </summary>
    public class BasicIO : RScript
    {
        private object[] files;
        public BasicIO()
        {
            files = new object[25];
        }

        public override object callFunction(string name, IList<object> param)
        {
            int i;
            // Each argument is expected to be an RSObject; the output functions join the wrapped
            // values with no separator, so arguments wrapping "a" and 1 give a1. println writes to
            // the debug listeners, print to the console.
            if (name== ("println")) {
                string sprintlnout = "";
                for(i=0;i<param.Count;i++)
                    sprintlnout += (param[i] as RSObject).getObject();
                Debug.WriteLine(sprintlnout);

            } else if (name == ("print"))
            {
                string sprintout = "";
                for (i = 0; i < param.Count; i++)
                    sprintout += (param[i] as RSObject).getObject();
                Console.WriteLine(sprintout);
            } else if (name==("parseArray"))
            { 
                // Copies each element of the first argument's wrapped System.Array, in order, into
                // a new NArray, which is returned unwrapped.
                NArray narray = new NArray();
                System.Array m_array=(param[0] as RSObject).getObject() as System.Array;
                foreach(object o in m_array)
                    narray.Put(o);

                return narray;
            }else if (name==("alert"))
            {
                string sout = "";
                for (i = 0; i < param.Count; i++)
                    sout += (param[i] as RSObject).getObject();
                ShowMessage(sout);
            }
            else if (name == ("parseBoolean"))
            {
                // The parse functions convert the first argument's wrapped value with Convert, so
                // a value that cannot convert throws a Convert exception such as FormatException,
                // which is not an RSException.
                return Convert.ToBoolean((param[0] as RSObject).getObject());
            }
            else if (name == ("parseChar"))
            {
                return Convert.ToChar((param[0] as RSObject).getObject());
            }
            else if (name == ("parseInteger"))
            {
                return Convert.ToInt32((param[0] as RSObject).getObject());
            }
            else if (name == ("parseFloat"))
            {
                return Convert.ToSingle((param[0] as RSObject).getObject());
            }
            else if (name == ("parseDouble"))
            {
                return Convert.ToDouble((param[0] as RSObject).getObject());
            }
            else if (name == ("parseDecimal"))
            {
                return Convert.ToDecimal((param[0] as RSObject).getObject());
            }
            else if (name == ("parseDateTime"))
            {
                return Convert.ToDateTime((param[0] as RSObject).getObject());
            }
            else if (name == ("sleepMilliseconds"))
            {
                // The wait comes from the argument's text, and a null argument means no wait.
                // Example: sleepSeconds with an argument printing as 1.5 sleeps one and a half
                // seconds.
                double times = 0;
                if (param[0] != null)
                {
                    times = Convert.ToDouble(param[0].ToString());
                }

                Thread.Sleep(TimeSpan.FromMilliseconds(times));
            }
            else if (name == ("sleepSeconds"))
            {
                double times = 0;
                if (param[0] != null)
                {
                    times = Convert.ToDouble(param[0].ToString());
                }

                Thread.Sleep(TimeSpan.FromSeconds(times));
            }
            else if (name == ("sleepMinutes"))
            {
                double times = 0;
                if (param[0] != null)
                {
                    times = Convert.ToDouble(param[0].ToString());
                }

                Thread.Sleep(TimeSpan.FromMinutes(times));
            }
            else if (name == ("sleepHours"))
            {
                double times = 0;
                if (param[0] != null)
                {
                    times = Convert.ToDouble(param[0].ToString());
                }

                Thread.Sleep(TimeSpan.FromHours(times));
            }
            else
            {
                // Unknown names throw RSUnsupportedException, which reaches callFunctionEntry's
                // caller because this is the last fallback.
                throw new RSUnsupportedException(name);
            }
            // Functions with no result of their own return 0.
            return 0;
        }

        /// <summary>
        /// Kept apart so that only alert needs WPF's PresentationFramework when it is compiled.
        /// </summary>
        private void ShowMessage(string text)
        {
            MessageBox.Show(text);
        }
    }
}
