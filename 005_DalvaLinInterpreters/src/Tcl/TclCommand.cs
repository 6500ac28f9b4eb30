namespace DalvaLin.Interpreters.Tcl
{
    using System;
    using Eagle._Components.Public;
    using Eagle._Components.Public.Delegates;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Private;
    using Eagle._Interfaces.Public;

    [CLSCompliant(false)]
    public abstract class TclCommand : ICommand, ICommandData, IDynamicExecute, IUsageData
    {
        #region Private Data
        private IClientData clientData;
        private IdentifierKind kind;
        private Guid id;
        private string name;
        private string group;
        private string description;
        private long token;
        private string typeName;
        private CommandFlags flags;
        private IPlugin plugin;
        private bool initialized;
        private EnsembleDictionary subCommands;
        private string syntax;
        private ExecuteCallback callback;
        #endregion

        #region Protected Constructors
        /// <summary>
        /// Each instance gets a fresh Guid and starts as a Safe, uninitialized Command, so two
        /// instances with the same name still have distinct ids. The printer is stored once and
        /// cannot be replaced afterwards because its setter is private.
        /// </summary>
        protected TclCommand(
            string name,
            Action<object> printer
            )
        {
            this.Name = name;
            this.Id = Guid.NewGuid();
            this.Kind = IdentifierKind.Command;
            this.Flags = CommandFlags.Safe;
            this.Initialized = false;
            this.Printer = printer;
        }
        #endregion

        #region IGetClientData Members
        /// <summary>
        /// Gets the client data for this identifier.  This implementation
        /// always returns the empty client data.
        /// </summary>
        IClientData IGetClientData.ClientData {
            // The explicit IGetClientData view always reports the empty client data, so it never
            // exposes the value held in the clientData field.
            get { return ClientData.Empty; }
        }
        #endregion

        #region ISetClientData Members
        /// <summary>
        /// Sets the client data for this identifier.  This implementation
        /// ignores the value.
        /// </summary>
        IClientData ISetClientData.ClientData {
            // Writes through the explicit ISetClientData view are discarded, so only the
            // IHaveClientData view below can change the stored client data.
            set { /* NO-OP */ }
        }
        #endregion

        #region IHaveClientData Members
        /// <summary>
        /// Gets or sets the interpreter-specific client data for
        /// individual identifiers.  In the case of <see cref="IWrapperData" />
        /// instances, this would be the wrapper-specific data.
        /// </summary>
        IClientData IHaveClientData.ClientData {
            // This is the only accessor that reads or writes the clientData field.
            get { return clientData; }
            set { clientData = value; }
        }
        #endregion

        #region ICommand Members
        /// <summary>
        /// Gets or sets the operational kind for this identifier.
        /// </summary>
        public IdentifierKind Kind {
            get { return kind; }
            set { kind = value; }
        }

        //
        // NOTE: This abstract property represents the minimum number of
        //       arguments required for this command to execute.  It should
        //       be defined in all classes derived from this class even
        //       though it is not technically required by the command
        //       execution infrastructure to function.
        //
        protected abstract int ArgumentCount { get; }

        /// <summary>
        /// Gets or sets the unique identifier of this scripting identifier.
        /// </summary>
        public Guid Id {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Gets or sets the name of this scripting identifier.
        /// For proper operation, this value should not include any
        /// namespace qualifications.
        /// </summary>
        public string Name {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets an optional group name for this scripting identifier.
        /// </summary>
        public string Group {
            get { return group; }
            set { group = value; }
        }

        /// <summary>
        /// Gets or sets the description of this scripting identifier.
        /// </summary>
        public string Description {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Gets or sets the installation token for this identifier.
        /// </summary>
        public long Token {
            get { return token; }
            set { token = value; }
        }

        /// <summary>
        /// Gets or sets the physical type name for the [class instance]
        /// associated with this identifier.
        /// </summary>
        public string TypeName {
            get { return typeName; }
            set { typeName = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Eagle._Interfaces.Public.IPlugin" />
        /// object instance associated with this command.
        /// </summary>
        public IPlugin Plugin {
            get { return plugin; }
            set { plugin = value; }
        }

        /// <summary>
        /// Returns the <see cref="CommandFlags" /> for this
        /// <see cref="ICommand" /> instance.
        /// </summary>
        public CommandFlags Flags {
            get { return flags; }
            set { flags = value; }
        }

        /// <summary>
        /// Gets and sets a boolean property indicating if this command is
        /// initialized.
        /// </summary>
        public bool Initialized {
            get { return initialized; }
            set { initialized = value; }
        }

        /// <summary>
        /// Gets or sets the sub-commands (ensemble contents) for this
        /// command.
        /// </summary>
        public EnsembleDictionary SubCommands {
            get { return subCommands; }
            set { subCommands = value; }
        }

        /// <summary>
        /// Gets or sets the syntax description (help) text for this
        /// command.  This text is printed when the command is invoked
        /// with too few arguments.
        /// </summary>
        public string Syntax {
            get { return syntax; }
            set { syntax = value; }
        }

        /// <summary>
        /// Gets or sets the delegate that will be invoked by the
        /// interpreter when it needs to execute this command.
        /// </summary>
        public ExecuteCallback Callback {
            get { return callback; }
            set { callback = value; }
        }

        /// <summary>
        /// Set only by the constructor; it is the sink used for the usage text when too few
        /// arguments are given.
        /// </summary>
        protected Action<object> Printer {
            get; private set;
        }

        /// <summary>
        /// This method is called by the interpreter.  It marks this
        /// command as initialized.
        /// </summary>
        /// <param name="interpreter">
        /// The interpreter object that is being used to execute this script command.
        /// </param>
        /// <param name="clientData">
        /// The extra data associated with the identifier.
        /// </param>
        /// <param name="result">
        /// The fully formatted result from the executed script -OR- an error
        /// message.
        /// </param>
        /// <returns>
        /// A <see cref="Eagle._Components.Public.ReturnCode" /> value, which must
        /// be <see cref="Eagle._Components.Public.ReturnCode.Ok" /> to indicate success
        /// or one of the other  <see cref="Eagle._Components.Public.ReturnCode" />
        /// values to indicate another type of failure.
        /// </returns>
        public virtual ReturnCode Initialize(
            Interpreter interpreter,
            IClientData clientData,
            ref Result result
            )
        {
            // Initialize never fails; overrides that do extra setup should still set Initialized
            // or call this base method.
            Initialized = true;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public virtual ReturnCode Terminate(
            Interpreter interpreter,
            IClientData clientData,
            ref Result result
            )
        {
            // Nothing is released here, and Initialized is not reset, so it stays true after
            // termination.
            return ReturnCode.Ok;
        }
        #endregion

        #region IDynamicExecute Members
        /// <summary>
        /// This method is called by the interpreter.  If too few arguments
        /// are supplied, the syntax text is printed; otherwise, the command
        /// is executed and any exception is returned as an error.
        /// </summary>
        /// <param name="interpreter">
        /// The interpreter object that is being used to execute this script
        /// command.
        /// </param>
        /// <param name="clientData">
        /// The extra data associated with the identifier.
        /// </param>
        /// <param name="arguments">
        /// The script arguments for the identifier.  Generally, this will be
        /// the name of the command followed by its arguments.
        /// </param>
        /// <param name="result">
        /// The fully formatted result from the executed script -OR- an error
        /// message.
        /// </param>
        /// <returns>
        /// A <see cref="Eagle._Components.Public.ReturnCode" /> value, which must
        /// be <see cref="Eagle._Components.Public.ReturnCode.Ok" /> to indicate
        /// success or one of the other
        /// <see cref="Eagle._Components.Public.ReturnCode" />
        /// values to indicate another type of failure.
        /// </returns>
        public ReturnCode Execute(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Arguments include the command name itself, so with ArgumentCount = 2 a call needs at
            // least 3 entries (name plus two) to run; 2 or fewer prints the syntax instead. The
            // comparison is "<=" for that reason, and changing it would shift every derived
            // command's minimum by one.
            if (arguments.Count <= ArgumentCount)
            {
                // The syntax text goes to the printer, not into result, so on this path result is
                // left as the caller passed it while Error is still returned. Printer is called
                // without a null check, so a derived class must pass a non-null printer to the
                // constructor or this line throws.
                Printer(String.Format(
                    "{0}{1}{2}{3}",
                    Environment.NewLine, Syntax,
                    Environment.NewLine, Environment.NewLine));

                return ReturnCode.Error;
            }

            try
            {
                // Exceptions thrown by the derived implementation are turned into an Error code
                // here so they never propagate into the interpreter; only the message text
                // survives, and the stack trace and exception type are dropped.
                return Execute(arguments, ref result);
            }
            catch (Exception e)
            {
                // The exception message replaces any partial result the derived Execute may have
                // assigned before throwing.
                result = e.Message;
                return ReturnCode.Error;
            }
        }

        /// <summary>
        /// Derived commands implement this overload; it receives only the arguments and result, so
        /// any interpreter or client data it needs has to be reached some other way. The argument
        /// count has already been checked against ArgumentCount before this is called.
        /// </summary>
        protected abstract ReturnCode Execute(ArgumentList arguments, ref Result result);
        #endregion

        #region IUsageData Members
        /// <summary>
        /// Resets a specific type of usage or accounting data.  This
        /// implementation does not track usage.
        /// </summary>
        /// <param name="type">
        /// The required <see cref="UsageType" /> to reset.
        /// </param>
        /// <param name="value">
        /// Not modified by this implementation.
        /// </param>
        /// <returns>
        /// Always non-zero.
        /// </returns>
        public bool ResetUsage(
            UsageType type,
            ref long value /* out */
            )
        {
            // Reports success without touching value, so a caller reading value afterwards sees
            // whatever it passed in.
            return true; // NO-OP
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Gets the value of a specific type of usage or accounting
        /// data.  This implementation does not track usage.
        /// </summary>
        /// <param name="type">
        /// The required <see cref="UsageType" /> to get the value for.
        /// </param>
        /// <param name="value">
        /// Not modified by this implementation.
        /// </param>
        /// <returns>
        /// Always non-zero.
        /// </returns>
        public bool GetUsage(
            UsageType type,
            ref long value /* out */
            )
        {
            // Reports success but leaves value as passed, so callers cannot tell that no usage was
            // recorded.
            return true; // NO-OP
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Sets a specific type of usage or accounting data to a value.
        /// This implementation does not track usage.
        /// </summary>
        /// <param name="type">
        /// The required <see cref="UsageType" /> to set the value of.
        /// </param>
        /// <param name="value">
        /// Not modified by this implementation.
        /// </param>
        /// <returns>
        /// Always non-zero.
        /// </returns>
        public bool SetUsage(
            UsageType type,
            ref long value /* in, out */
            )
        {
            // The value is accepted and dropped; a later GetUsage will not return it.
            return true; // NO-OP
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Increments a specific type of usage or accounting data by a
        /// value.  This implementation does not track usage.
        /// </summary>
        /// <param name="type">
        /// The required <see cref="UsageType" /> to increment the
        /// value of.
        /// </param>
        /// <param name="value">
        /// The value to add to the usage counter.
        /// </param>
        /// <returns>
        /// Always non-zero.
        /// </returns>
        public bool AddUsage(
            UsageType type,
            long value
            )
        {
            // The increment is ignored, so usage for this command never accumulates.
            return true; // NO-OP
        }
        #endregion
    }
}
