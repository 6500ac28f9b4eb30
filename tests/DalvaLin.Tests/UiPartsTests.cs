/*
 * Checks the console window's key handling and the two HTML report exports without a service. Keys
 * reach the console's text box through its WndProc, called by reflection, so the control handles
 * them as it would real input. Reports are exported to a temporary file that Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DalvaLin.Common;
using DalvaLin.Reports.JobReport;
using DalvaLin.UserControls;
using Xunit;

// WinForms under Mono needs a display: run under xvfb-run.
public class UiPartsTests : IDisposable
{
    /// <summary>
    /// WndProc is protected on Control, hence the reflection lookup with NonPublic.
    /// </summary>
    private static readonly MethodInfo WndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
    private readonly string file = Path.GetTempFileName();

    public void Dispose() { File.Delete(file); }

    // Sends the key to the console's box as the window system does: key down, then the typed character.
    private static void Press(Control box, Keys key, char typed = '\0')
    {
        // Reading box.Handle creates the control's window handle if it has none yet.
        WndProc.Invoke(box, new object[] { Message.Create(box.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero) });
        if (typed != '\0') WndProc.Invoke(box, new object[] { Message.Create(box.Handle, 0x102, (IntPtr)typed, IntPtr.Zero) });
    }

    // Letters, digits and blanks only: their key codes are the upper-case characters.
    private static void Type(Control box, string text)
    {
        // For example, 'j' is sent as Keys.J with the typed character 'j', and a blank as
        // Keys.Space.
        foreach (var c in text) Press(box, (Keys)char.ToUpper(c), c);
    }

    /// <summary>
    /// Normalises line ends so the expected text can use \n alone.
    /// </summary>
    private static string Text(Control box) { return box.Text.Replace("\r\n", "\n"); }

    [Fact]
    public void ConsoleRaisesCommandsAndWalksHistory()
    {
        using (var console = new ConsoleWindow())
        {
            var box = (TextBox)console.Controls[0];
            var commands = new List<string>();
            // The handler's WriteLine output lands before the next prompt, as the expected text
            // shows.
            console.Command += (s, e) => { commands.Add(e.Command); console.WriteLine("ran " + e.Command); };

            Type(box, "job list"); Press(box, Keys.Return, '\r');
            Type(box, "job start 1"); Press(box, Keys.Return, '\r');
            Assert.Equal(new[] { "job list", "job start 1" }, commands);
            Assert.Equal("% job list\nran job list\n% job start 1\nran job start 1\n% ", Text(box));

            // After Up, Left and Right the input line holds job list, Down moves it to job start
            // 1, and Return raises the recalled command a third time.
            Press(box, Keys.Up);
            Press(box, Keys.Left);
            Press(box, Keys.Right);
            Assert.EndsWith("\n% job list", Text(box));
            Press(box, Keys.Down);
            Assert.EndsWith("\n% job start 1", Text(box));
            Press(box, Keys.Return, '\r');
            Assert.Equal("job start 1", commands[2]);
        }
    }

    [Fact]
    public void ConsoleKeepsPromptAndOutput()
    {
        using (var console = new ConsoleWindow())
        {
            var box = (TextBox)console.Controls[0];
            var commands = new List<string>();
            console.Command += (s, e) => { commands.Add(e.Command); console.WriteLine("output"); };
            Type(box, "x"); Press(box, Keys.Return, '\r');
            Type(box, "ab");
            // Four backspaces after two typed letters remove only those letters; the prompt and
            // earlier output stay.
            for (int i = 0; i < 4; i++) Press(box, Keys.Back, '\b');
            Assert.Equal("% x\noutput\n% ", Text(box));

            // Typing with the caret in earlier output lands on the input line.
            box.SelectionStart = 0;
            // cls is not raised as a command: it clears the box to a fresh prompt.
            Type(box, "cls");
            Assert.Equal("% x\noutput\n% cls", Text(box));
            Press(box, Keys.Return, '\r');
            Assert.Equal("% ", Text(box));
            Assert.Equal(new[] { "x" }, commands);
        }
    }

    [Fact]
    public void JobReportExportsLabelsAndChart()
    {
        // The expected strings follow from these inputs. 5242880 is 5 × 1048576 and shows as
        // 5.000, and 12345 shows as 12.35sec. 90061000 is 86400000 + 3600000 + 60000 + 1000, shown
        // as one day, hour, minute and second. The chart values are twice each count: 150 to 300,
        // 30 to 60, 20 to 40.
        var data = new JobReportData
        {
            Name = "nightly", TotalItemsCount = 200, TotalItemsSize = 5242880, ItemSuccessfullyMigratedCount = 150,
            ItemFailedCount = 30, ItemRemainingCount = 20, TimeElapsed = 12345, EstimatedTime = 90061000, PercentComplete = 75
        };
        new JobReport(data).ExportToHtml(file);

        var html = File.ReadAllText(file);
        foreach (var text in new[] { ">nightly<", ">5.000<", ">12.35sec<", ">01 day 01h:01m:01s<", ">75%<", ">Total files:<" })
            Assert.Contains(text, html);
        Assert.Contains("<td>successfully</td><td>300</td><td>Success</td>", html);
        Assert.Contains("<td>fail</td><td>60</td><td>Fail</td>", html);
        Assert.Contains("<td>remain</td><td>40</td><td>Remaining</td>", html);

        // With only a name set, the chart has no success row.
        new JobReport(new JobReportData { Name = "empty" }).ExportToHtml(file);
        html = File.ReadAllText(file);
        Assert.Contains(">empty<", html);
        Assert.DoesNotContain("<td>successfully", html);
    }

    [Fact]
    public void ErrorReportPrintsOneRowPerItem()
    {
        var table = new DataTable();
        foreach (var column in new[] { "Name", "Path", "Retries", "Reason" }) table.Columns.Add(column);
        table.Rows.Add("a.txt", "/src/a.txt", "3", "denied <io>");
        table.Rows.Add("b.txt", "/src/b.txt", "1", "gone");
        new ErrorDetailedReport("nightly", table).ExportToHtml(file);

        var html = File.ReadAllText(file);
        Assert.Contains(">nightly<", html);
        Assert.Contains(">Failure Reason</td>", html);
        // One Detail row per table row, and the reason's angle brackets come out escaped.
        Assert.Equal(2, Regex.Matches(html, "class=\"Detail\"").Count);
        Assert.Matches(">a.txt</td><td[^>]*>/src/a.txt</td><td[^>]*>3</td><td[^>]*>denied &lt;io&gt;</td>", html);
        Assert.Matches(">b.txt</td><td[^>]*>/src/b.txt</td><td[^>]*>1</td><td[^>]*>gone</td>", html);
    }
}
