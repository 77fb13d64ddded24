/*
 * Turns a process's argument array into named switches and loose parameters. Parse walks the array
 * with NextToken, which trims each entry, skips blank ones and advances a shared index. IsArg
 * decides whether a token starts a switch. When a switch has no inline value, Parse reads ahead
 * for one and steps the index back if it reached the next switch instead. Results go into a
 * CommandArgs, whose dictionary maps switch names to values and whose list keeps the other tokens
 * in their original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MireRa.SystemManager
{
    /// <summary>
    /// Holds what Parse produced; both getters hand out the stored collections themselves, so
    /// callers see and can change the same data.
    /// </summary>
    public class CommandArgs
    {
        private Dictionary<string, string> mArgPairs = new Dictionary<string,string>();
        /// <summary>
        /// Switch name to value; keys use the dictionary's default case-sensitive comparison, so
        /// -Name and -name are separate entries, and a repeated switch keeps its last value.
        /// </summary>
        public Dictionary<string, string> ArgPairs
        {
            get { return mArgPairs; }
        }

        private List<string> mParams = new List<string>();
        public List<string> Params
        {
            get { return mParams; }
        }
    }

    public class CommandLine
    {
        /// <summary>
        /// 解析命令行参数
        /// </summary>
        /// <example>有效参数写法：
        /// ProcName -arg
        /// ProcName -arg=
        /// ProcName -arg=value
        /// ProcName -arg value
        /// ProcName -arg1 -arg2
        /// ProcName -arg1 -arg2=
        /// ProcName -arg1 -arg2=value
        /// ProcName -arg1 -arg2 value
        /// \Arg3=value3
        /// </example>
        /// <param name="args">命令行参数</param>
        /// <returns>返回参数配对</returns>
        public static CommandArgs Parse(string[] args)
        {
            char[] mark = new char[] { '=' };
            char[] trimMark = new char[] { '-', '\\' };
            CommandArgs result = new CommandArgs();
            // Starts before the first element so the first NextToken call lands on index 0.
            int index = -1;

            string arg = NextToken(args, ref index);
            while (arg != null)
            {
                if (IsArg(arg))
                {
                    // 参数名称
                    string name = arg.TrimStart(trimMark).TrimEnd(mark);

                    // 参数值
                    string value = null;
                    // Leading '-' and '\' and trailing '=' are already stripped, so '-arg=' yields
                    // name 'arg'; an inner '=' splits once, so '-a=b=c' gives name 'a' and value
                    // 'b=c'.
                    if (name.Contains("="))
                    {
                        string[] items = name.Split(mark, 2);
                        if (items.Length == 2 && items[1] != string.Empty)
                        {
                            name = items[0];
                            value = items[1];
                        }
                    }
                    // Loops because a bare '=' token is skipped and reading goes on, e.g. '-c',
                    // '=', '2' ends with c = 2; a following switch token makes this one a flag, so
                    // '-n -5' gives n = true and then a switch named '5'.
                    while (value == null)
                    {
                        string next = NextToken(args, ref index);
                        if (next == null)
                        {
                            value = "true";                     // 最后一个开关量参数，赋"true"
                            break;
                        }
                        if (IsArg(next))
                        {
                            // NextToken skips blanks, so index now points exactly at that switch
                            // and the outer loop's next read returns it again.
                            index -= 1;                         // 是下一个参数，回退
                            value = "true";                     // 开关量参数，没有决定值，赋"true"
                        }
                        else if (next != "=")
                        {
                            // Only leading '=' signs are removed, so '=x' becomes 'x', while a
                            // token such as '==' gives an empty value that still ends the loop.
                            value = next.TrimStart(mark);       // 剔除开始位置的等号，得到的值最大可能的情况
                        }
                    }

                    // 添加参数配对
                    if (value != null)
                        result.ArgPairs[name] = value;
                }
                else
                {
                    // 添加参数
                    if(arg != string.Empty)
                        result.Params.Add(arg);
                }

                // 迭代标记下一个
                arg = NextToken(args, ref index);
            }

            return result;
        }

        /// <summary>
        /// 判断一个参数是否为参数起始标记
        /// </summary>
        private static bool IsArg(string arg)
        {
            return arg.StartsWith("-") || arg.StartsWith("\\");
        }

        /// <summary>
        /// 下一个有效的参数
        /// </summary>
        /// <param name="args">参数列表</param>
        /// <param name="index">当前参数下标</param>
        /// <returns>如果无下一个参数返回 null</returns>
        private static string NextToken(string[] args, ref int index)
        {
            // Advances first, so a caller that stepped index back by one gets the same token
            // again; past the end every call returns null.
            index += 1;
            while (index >= 0 && index < args.Length)
            {
                // Whitespace-only entries count as empty and are skipped, and returned tokens are
                // trimmed, so Parse never sees surrounding spaces.
                string arg = args[index].Trim();
                if (arg != string.Empty)
                {
                    return arg;
                }
                index += 1;
            }
            return null;
        }
    }
}
