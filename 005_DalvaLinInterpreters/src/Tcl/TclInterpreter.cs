/*
 * Wraps a safe Eagle interpreter in which puts prints through the supplied delegate and the Job
 * and Configuration commands are added. Evaluate runs a script and returns the result text, or
 * null when that text is empty.
 */
using System;
using System.Collections.Generic;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace DalvaLin.Interpreters.Tcl
{
    public class TclInterpreter : IInterpreter
    {
        private readonly Interpreter interpreter;

        public TclInterpreter(Action<Object> printer)
        {
            long token = 0;
            Result result = Result.NoValue;
            interpreter = Interpreter.Create(new List<string>(), CreateFlags.SafeInterpreter, ref result);
            // The built-in puts is removed first so the custom command added next can take the
            // same name.
            var rc = interpreter.RemoveCommand("puts", ClientData.Empty, ref result);
            interpreter.AddCommand(new PutsCommand(printer), ClientData.Empty, ref token, ref result);
            rc = interpreter.AddCommand(new JobCommand(printer), ClientData.Empty, ref token, ref result);
            rc = interpreter.AddCommand(new ConfigurationCommand(printer), ClientData.Empty, ref token, ref result);
        }

        public object Evaluate(string expression)
        {
            Result result = Result.NoValue;
            var returnCode = interpreter.EvaluateScript(expression, ref result);
            // The return code is not consulted, so for a failed script the error message left in
            // result is what is returned.
            return !string.IsNullOrEmpty(result) ? result : null;
        }
    }
}
