// Stand-in for Eagle (the Tcl interpreter for .NET): the interfaces a command implements, with only the
// members DalvaLin's commands implement.
using System;
using Eagle._Components.Public;
using Eagle._Components.Public.Delegates;
using Eagle._Containers.Public;
using Eagle._Interfaces.Private;

namespace Eagle._Interfaces.Private
{
    public interface IGetClientData { IClientData ClientData { get; } }

    public interface ISetClientData { IClientData ClientData { set; } }

    public interface IHaveClientData : IGetClientData, ISetClientData { new IClientData ClientData { get; set; } }
}

namespace Eagle._Interfaces.Public
{
    public interface IPlugin { }

    public interface ICommandData : IHaveClientData
    {
        IdentifierKind Kind { get; set; }
        Guid Id { get; set; }
        string Name { get; set; }
        string Group { get; set; }
        string Description { get; set; }
        long Token { get; set; }
        string TypeName { get; set; }
        IPlugin Plugin { get; set; }
        CommandFlags Flags { get; set; }
        EnsembleDictionary SubCommands { get; set; }
        string Syntax { get; set; }
        ExecuteCallback Callback { get; set; }
    }

    public interface IExecute
    {
        ReturnCode Execute(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result);
    }

    public interface IDynamicExecute : IExecute { }

    public interface IUsageData
    {
        bool ResetUsage(UsageType type, ref long value);
        bool GetUsage(UsageType type, ref long value);
        bool SetUsage(UsageType type, ref long value);
        bool AddUsage(UsageType type, long value);
    }

    public interface ICommand : ICommandData, IDynamicExecute, IUsageData
    {
        bool Initialized { get; set; }
        ReturnCode Initialize(Interpreter interpreter, IClientData clientData, ref Result result);
        ReturnCode Terminate(Interpreter interpreter, IClientData clientData, ref Result result);
    }
}

namespace Eagle._Attributes
{
    // DalvaLin imports this namespace but uses none of its types; this keeps the import valid.
    internal sealed class ObjectIdAttribute : Attribute { }
}
