// Stand-in for Eagle (the Tcl interpreter for .NET): the lists and the ensemble dictionary DalvaLin uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Eagle._Interfaces.Public;

namespace Eagle._Containers.Public
{
    /// <summary>A command's words, the command name first.</summary>
    public sealed class ArgumentList : List<string> { }

    public sealed class StringList : List<string>
    {
        public StringList(IEnumerable<string> collection) : base(collection) { }

        /// <summary>The Tcl list: words joined by blanks, a word that is empty or holds blanks or
        /// special characters in braces.</summary>
        public override string ToString()
        {
            return String.Join(" ", this.Select(s => s.Length == 0 || s.Any(c => Char.IsWhiteSpace(c) || ";\"{}[]$\\".IndexOf(c) >= 0) ? "{" + s + "}" : s));
        }
    }

    public sealed class EnsembleDictionary : Dictionary<string, ICommand> { }
}
