/*
 * Turns a memo editor into a console whose last line holds a "% " prompt and the command being
 * typed; the key handler blocks or redirects keys and moves the caret to the end to keep edits
 * there. Enter strips the prompt, stores the command in a newest-first history walked by Up and
 * Down, handles "cls" and "clear" locally and otherwise raises Command, then appends a new prompt.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DalvaLin.UserControls
{
    public class ConsoleEventArgs : EventArgs
    {
        public ConsoleEventArgs(string command)
        {
            Command = command;
        }

        public string Command { get; private set; }
    }

    public delegate void CommandEventHandler(object sender, ConsoleEventArgs e);

    public partial class ConsoleWindow : XtraUserControl
    {
        private const string OutputPrefix = "% ";
        private CommandEventHandler CommandEvent;

        // input history
        private readonly List<string> _inputHistory = new List<string>();
        /// <summary>
        /// -1 means no history entry is shown; otherwise an index into _inputHistory, where 0 is
        /// the newest command.
        /// </summary>
        private int _historyPos = -1;

        public ConsoleWindow()
        {
            InitializeComponent();
            Clear();
        }

        public void WriteLine(string line)
        {
            ScrollToEnd();
            _command.Text += Environment.NewLine;
            _command.Text += line;
            ScrollToEnd();
        }

        public void Clear()
        {
            _command.Text = OutputPrefix;
            _command.ContextMenu = new ContextMenu();
        }

        private void _command_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.V)
                {
                    // The paste itself is not suppressed; moving the caret first makes pasted text
                    // land at the end of the command line.
                    ScrollToEnd();
                    return;
                }
                if (e.KeyCode == Keys.X)
                {
                    e.SuppressKeyPress = true;
                    return;
                }
            }

            // ignore all special command
            if (e.Control || e.Shift || e.Alt)
                return;

            switch (e.KeyCode)
            {
                case Keys.Return:
                    ReturnPressed();
                    e.SuppressKeyPress = true;
                    break;

                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                    e.SuppressKeyPress = true;

                    // Up, Left and Right step to an older entry; with three entries pos goes -1,
                    // 0, 1, 2 and then stays at 2.
                    if ((_historyPos >= -1) &&
                        (_historyPos < _inputHistory.Count - 1))
                    {
                        ClearCurrentCommand();
                        _command.Text += _inputHistory[++_historyPos];
                    }

                    ScrollToEnd();
                    break;

                case Keys.Down:
                    e.SuppressKeyPress = true;

                    // Down steps toward newer entries but stops at 0, never stepping back to -1.
                    if (_historyPos > 0)
                    {
                        ClearCurrentCommand();
                        _command.Text += _inputHistory[--_historyPos];
                    }

                    ScrollToEnd();
                    break;

                case Keys.Delete:
                    e.SuppressKeyPress = true;
                    break;

                case Keys.Back:
                    string command = GetCurrentCommand();
                    // Blocked on an empty line, a bare prompt or a line not starting with the
                    // prompt, such as WriteLine output; otherwise a caret at or before the prompt
                    // end moves to the end first, so the last typed character is removed, not the
                    // prompt.
                    if (command == string.Empty ||
                        command == OutputPrefix ||
                        !command.StartsWith(OutputPrefix)) e.SuppressKeyPress = true;
                    else
                        if (!CharInPrefix()) ScrollToEnd();
                    break;

                case Keys.Prior: // page up
                case Keys.Next: // page down
                case Keys.End:
                case Keys.Home:
                    break;

                case Keys.Select:
                case Keys.Print:
                case Keys.Execute:
                case Keys.Snapshot:
                case Keys.Insert:
                default:
                    if (!CharInPrefix()) ScrollToEnd();
                    break;
            }
        }

        private bool CharInPrefix()
        {
            // Last-line start plus the prefix length is the position just after "% "; true only
            // when the caret is beyond it.
            return _command.SelectionStart > _command.Text.Length - GetCurrentCommand().Length + OutputPrefix.Length;
        }

        private void ReturnPressed()
        {
            string command = GetCurrentCommand().Substring(OutputPrefix.Length);
            _historyPos = -1;

            // Inserted at index 0 unless equal to the newest entry, so entering the same command
            // twice in a row stores it once.
            if (_inputHistory.Count == 0 || _inputHistory[0] != command)
                _inputHistory.Insert(0, command);

            switch (command)
            {
                case "cls":
                case "clear":
                    Clear();
                    ScrollToEnd();
                    return;
            }


            // Handlers run synchronously, so any WriteLine calls they make appear before the new
            // prompt appended below.
            OnCommand(new ConsoleEventArgs(command));

            _command.Text += Environment.NewLine;
            _command.Text += OutputPrefix;
            ScrollToEnd();
        }

        private void ScrollToEnd()
        {
            _command.SelectionStart = _command.Text.Length;
            _command.ScrollToCaret();

        }
        private string GetCurrentCommand()
        {
            return _command.Lines[_command.Lines.Length - 1];
        }

        private void ClearCurrentCommand()
        {
            // Index just after the prompt; equal to Text.Length when nothing was typed. For last
            // line "% dir" it is Text.Length - 3, and removing from there leaves "% ".
            int commandpos = _command.Text.Length - GetCurrentCommand().Length + OutputPrefix.Length;
            if (commandpos == _command.Text.Length) return;
            _command.Text = _command.Text.Remove(_command.Text.Length - GetCurrentCommand().Length +
                                                 OutputPrefix.Length);
        }


        #region userinterface function

        /// <summary>
        /// Event handling when a command is executed
        /// </summary>
        private void OnCommand(ConsoleEventArgs e)
        {
            // Copied so an unsubscribe after the null check cannot leave a null delegate to call.
            CommandEventHandler handler = CommandEvent;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Event handling when a command is executed
        /// </summary>
        public event CommandEventHandler Command
        {
            add { CommandEvent += value; }
            remove { CommandEvent -= value; }
        }

        #endregion

    }
}
