/*
 * Stands in for Tcl's puts: it hands the first argument after the command name to the printer
 * delegate given at construction and returns Ok.
 */
#region Using Directives

using System;
using Eagle._Components.Public;
using Eagle._Containers.Public;

#endregion

namespace DalvaLin.Interpreters.Tcl
{
    [System.CLSCompliant(false)]
    public class PutsCommand : TclCommand
    {
        public PutsCommand(Action<Object> printer)
            : base("puts", printer)
        {
            Syntax = "puts args...";
        }

        protected override int ArgumentCount => 1;

        protected override ReturnCode Execute(
            ArgumentList arguments,
            ref Result result)
        {
            // Only this one argument is printed; any further arguments are ignored.
            Printer.Invoke(arguments[1]);

            return ReturnCode.Ok;
        }
    }
}
