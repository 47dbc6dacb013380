/*
 * Turns an argument array into name/value pairs. NextToken moves through the array with a shared
 * index, skips blank entries and returns trimmed text. Parse takes a token that starts with '-' as
 * a name and the next token as its value, so {"-T","123","-S","-L"," CHS "} gives T=123, S=true,
 * L=CHS.
 */
using System;
using System.Collections.Generic;

namespace Syromex.ScreenRecorder
{
    public class CommandArgs
    {
        private Dictionary<string, string> mArgPairs = new Dictionary<string, string>();

        public Dictionary<string, string> ArgPairs
        {
            get { return mArgPairs; }
        }
    }

    public class CommandLine
    {
        /// <summary>
        /// Tokens that don't follow a name are ignored. A name with nothing after it is dropped. A
        /// repeated name makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public static CommandArgs Parse(String[] args)
        {
            CommandArgs commandArgs = new CommandArgs();
            // Starts at -1 because NextToken increments before it reads.
            int ii = -1;
            string token = NextToken(args, ref ii);
            while (token != null)
            {
                if (IsArg(token))
                {
                    string argName = token.TrimStart(new char[] { '-' });
                    string argValue = null;

                    string tmp = NextToken(args, ref ii);
                    if (tmp != null)
                    {
                        if (IsArg(tmp))
                        {
                            // Steps back so that the next NextToken call returns this switch again
                            // as a name, and the earlier switch becomes a flag.
                            ii--;
                            argValue = "true";
                        }
                        else
                        {
                            argValue = tmp.Trim();
                        }
                    }

                    // A token made only of dashes, such as "--", trims to an empty name and is
                    // skipped, though the token after it is already consumed.
                    if (!string.IsNullOrEmpty(argName) && !string.IsNullOrEmpty(argValue))
                    {
                        commandArgs.ArgPairs.Add(argName, argValue);
                    }
                }
                token = NextToken(args, ref ii);
            }

            return commandArgs;
        }

        private static bool IsArg(string arg)
        {
            // This means a negative number such as "-5" counts as a switch, not as a value.
            return (!string.IsNullOrEmpty(arg) && arg.StartsWith("-"));
        }

        static string NextToken(String[] args, ref int ii)
        {
            ii++;
            while (ii < args.Length)
            {
                string res = args[ii].Trim();
                if (res != string.Empty)
                {
                    return res;
                }
                ii++;
            }
            return null;
        }
    }

}
