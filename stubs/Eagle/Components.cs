// Stand-in for Eagle (the Tcl interpreter for .NET): the interpreter, its result and the values it passes
// to commands, with only the members DalvaLin calls. A script's commands split on newlines and ';', words on
// blanks, with "..." and {...} grouping (no substitution); each command goes to the command added by its name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Eagle._Constants;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public enum ReturnCode { Ok = 0, Error = 1 }

    [Flags]
    public enum CreateFlags { SafeInterpreter = 1 }

    [Flags]
    public enum CommandFlags { Safe = 1 }

    public enum IdentifierKind { Command }

    public enum UsageType { }

    public interface IClientData { }

    public sealed class ClientData : IClientData
    {
        public static readonly ClientData Empty = new ClientData();
    }

    public sealed class Result
    {
        public static readonly Result NoValue = null;

        private readonly string value;

        private Result(string value) { this.value = value; }

        public static implicit operator Result(string value) => value == null ? null : new Result(value);
        public static implicit operator Result(int value) => value.ToString(CultureInfo.InvariantCulture);
        public static implicit operator Result(long value) => value.ToString(CultureInfo.InvariantCulture);
        public static implicit operator Result(double value) => value.ToString(CultureInfo.InvariantCulture);
        public static implicit operator Result(StringList value) => value?.ToString();
        public static implicit operator string(Result result) => result?.value;

        public override string ToString() => value;
    }

    public sealed class Interpreter
    {
        private readonly Dictionary<string, ICommand> commands = new Dictionary<string, ICommand>();
        private long lastToken;

        private Interpreter() { }

        public static Interpreter Create(IEnumerable<string> args, CreateFlags flags, ref Result result)
        {
            // Args and flags are ignored and result is left as is: the interpreter begins with no
            // commands, unlike Eagle, whose interpreters carry the core Tcl commands and whose
            // safe flag hides unsafe ones.
            return new Interpreter();
        }

        public ReturnCode AddCommand(ICommand command, IClientData clientData, ref long token, ref Result result)
        {
            if (commands.ContainsKey(command.Name))
            {
                result = String.Format("can't add \"{0}\": command already exists", command.Name);
                return ReturnCode.Error;
            }
            var rc = command.Initialize(this, clientData, ref result);
            if (rc != ReturnCode.Ok)
                return rc;
            command.ClientData = clientData;
            command.Token = token = ++lastToken;
            commands.Add(command.Name, command);
            return ReturnCode.Ok;
        }

        public ReturnCode RemoveCommand(string name, IClientData clientData, ref Result result)
        {
            ICommand command;
            if (!commands.TryGetValue(name, out command))
            {
                result = String.Format("invalid command name \"{0}\"", name);
                return ReturnCode.Error;
            }
            commands.Remove(name);
            return command.Terminate(this, clientData, ref result);
        }

        public ReturnCode EvaluateScript(string text, ref Result result)
        {
            result = String.Empty;
            var script = new List<ArgumentList>();
            var words = new ArgumentList();
            var word = new StringBuilder();
            var inWord = false;
            // Words are taken as written: $ and [ ] are not substituted, backslashes are kept and
            // a # starts no comment, unlike Tcl; e.g. puts $x [y] passes the words puts, $x and
            // [y].
            for (var i = 0; i <= text.Length; i++)
            {
                var c = i < text.Length ? text[i] : Characters.LineFeed;
                if (inWord && (Char.IsWhiteSpace(c) || c == Characters.SemiColon))
                {
                    words.Add(word.ToString());
                    word.Clear();
                    inWord = false;
                }
                if (c == Characters.LineFeed || c == Characters.SemiColon)
                {
                    if (words.Count > 0)
                        script.Add(words);
                    words = new ArgumentList();
                }
                else if (!inWord && (c == Characters.QuotationMark || c == Characters.OpenBrace))
                {
                    var close = c == Characters.OpenBrace ? Characters.CloseBrace : c;
                    var j = i + 1;
                    for (var depth = 0; j < text.Length; j++)
                    {
                        if (text[j] == close && depth-- == 0)
                            break;
                        if (text[j] == c && c == Characters.OpenBrace)
                            depth++;
                    }
                    if (j >= text.Length)
                    {
                        result = c == Characters.OpenBrace ? "missing close-brace" : "missing \"";
                        return ReturnCode.Error;
                    }
                    word.Append(text, i + 1, j - i - 1);
                    inWord = true;
                    i = j;
                }
                else if (!Char.IsWhiteSpace(c))
                {
                    word.Append(c);
                    inWord = true;
                }
            }
            foreach (var arguments in script)
            {
                ICommand command;
                result = String.Empty;
                if (!commands.TryGetValue(arguments[0], out command))
                {
                    result = String.Format("invalid command name \"{0}\"", arguments[0]);
                    return ReturnCode.Error;
                }
                var rc = command.Execute(this, command.ClientData, arguments, ref result);
                if (rc != ReturnCode.Ok)
                    return rc;
            }
            return ReturnCode.Ok;
        }
    }
}

namespace Eagle._Components.Public.Delegates
{
    public delegate ReturnCode ExecuteCallback(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result);
}

namespace Eagle._Constants
{
    internal static class Characters
    {
        public const char LineFeed = '\n';
        public const char SemiColon = ';';
        public const char QuotationMark = '"';
        public const char OpenBrace = '{';
        public const char CloseBrace = '}';
    }
}
