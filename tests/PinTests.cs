/*
 * Drives the PinHandling plug-in end to end on the card that StandInCard starts. Host builds a
 * TreeView, initializes the plug-in from the card's applications and version, and records the
 * panel it shows and the notices it raises. Tests open a node, press a toolbar item read from the
 * panel's private fields, and a watcher thread answers each modal dialog the click raises.
 * Assertions then check notice images, the panel's parameter rows, tree image keys, and the card's
 * PIN status or a direct Login. Every test builds and disposes its own Host, so no card state
 * carries over; the xUnit collection keeps these tests from running in parallel with others in the
 * same collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using libInterface;
using libPinHandling;
using libSmartCard;
using libSmartCard.UI;
using libSmartCard.Utility;
using Xunit;

namespace Security.Tests;

/// <summary>
/// The PIN handling plug-in against the stand-in card: each job through PinHandling and its panels, with the
/// PIN dialogs answered as a user would; then the PIN rules and the card's retry counters they rest on.
/// </summary>
[Collection("StandInCard")]
public class PinTests
{
    // ---- the jobs ----

    [Fact]
    public void StatusShowsPinsPerApplication()
    {
        using var h = new Host("quanevio4-idlm.xml");
        var top = h.Top;
        // The tree image key carries each PIN's state; PW.Ext sits under its application node, so
        // it is looked up one level deeper.
        Assert.Equal("Apply key.png", top.Nodes["Pin 1"].ImageKey);
        Assert.Equal("Key status.png", top.Nodes["EXTKEY V1.2"].Nodes["PW.Ext"].ImageKey);   // NullPIN
        Assert.NotNull(top.Nodes["Admin Key"]);
        var panel = h.Open<ucPinHandling>("Pin 1");
        // A fresh card starts with 3 tries, which the panel shows as a text row.
        Assert.Equal("3", h.Values(panel)["Retry counter"]);
        Assert.True(Button(panel, "bPinEnter").Enabled);
    }

    [Fact]
    public void VerifyRightThenWrongShowsTriesLeft()
    {
        using var h = new Host("quanevio4-idlm.xml");
        var panel = h.Open<ucPinHandling>("Pin 1");
        // The right PIN then a wrong one: the wrong entry costs one try, 3 to 2, seen both on the
        // card and in the panel's refreshed row.
        h.Click(panel, "bPinEnter", "123456");
        Assert.Equal(NotifyImages.OK, h.Notes.Last().Image);
        h.Click(panel, "bPinEnter", "654321");
        Assert.Equal(NotifyImages.Error, h.Notes.Last().Image);
        Assert.Equal(2, h.Status(0x00).RetryCount);
        Assert.Equal("2", h.Values(panel)["Retry counter"]);
    }

    /// <summary>
    /// The empty PIN fails the length check on entry; 111222 is refused only as a new PIN. In both
    /// cases the counter must stay at 3 and the old PIN still log in, so no command reached the
    /// card.
    /// </summary>
    [Theory]
    [InlineData("", false, "Entered Pin is to short")]
    [InlineData("111222", true, "Entered Pin does not meet the following criteria:")]   // three alike
    public void RefusedPinsLeaveTheCardUntouched(string pin, bool asNewPin, string message)
    {
        using var h = new Host("quanevio4-idlm.xml");
        var panel = h.Open<ucPinHandling>("Pin 1");
        if (asNewPin)
            h.Click(panel, "bPinChange", "123456", pin + "\n" + pin);
        else
            h.Click(panel, "bPinEnter", pin);
        Assert.Equal(message, h.Notes.Last().Lines[0]);
        Assert.Equal(3, h.Status(0x00).RetryCount);
        Assert.True(h.Card.Login(0x00, Encoding.ASCII.GetBytes("123456")).Success);
    }

    [Fact]
    public void ChangePin()
    {
        using var h = new Host("quanevio4-idlm.xml");
        var panel = h.Open<ucPinHandling>("Pin 1");
        h.Click(panel, "bPinChange", "123456", "470815\n470815");
        Assert.Equal(NotifyImages.OK, h.Notes.Last().Image);
        Assert.True(h.Card.Login(0x00, Encoding.ASCII.GetBytes("470815")).Success);
    }

    [Fact]
    public void BlockByWrongTriesThenUnblockWithPuk()
    {
        using var h = new Host("quanevio4-idlm.xml");
        var panel = h.Open<ucPinHandling>("Pin 1");
        // Three wrong tries use up all 3, so the PIN locks and the tree icon switches to the
        // locked key.
        for (int i = 0; i < 3; i++)
            h.Click(panel, "bPinEnter", "000000");
        Assert.True(h.Status(0x00).Locked);
        Assert.Equal("Delete Key.png", h.Top.Nodes["Pin 1"].ImageKey);
        // The drop-down item tagged "PIN" is chosen; its first dialog takes the PUK, the second
        // the new PIN twice.
        h.Unblock(panel, "PIN", "12345678", "470815\n470815");
        Assert.False(h.Status(0x00).Locked);
        Assert.Equal("Apply key.png", h.Top.Nodes["Pin 1"].ImageKey);
        Assert.True(h.Card.Login(0x00, Encoding.ASCII.GetBytes("470815")).Success);
    }

    [Fact]
    public void SetPinFromNullPin()
    {
        using var h = new Host("quanevio4-idlm.xml");
        var panel = h.Open<ucPinHandling>("PW.Ext");
        // PW.Ext starts as a NullPIN, so init asks only for the new PIN twice. Status selects the
        // application by AID before reading reference 0x81.
        h.Click(panel, "bPinInit", "470815\n470815");
        Assert.False(h.Status(0x81, "D2760000030D01").NullPin);
        Assert.Equal("Apply key.png", h.Top.Nodes["EXTKEY V1.2"].Nodes["PW.Ext"].ImageKey);
    }

    // A PIN of an application unblocked by a key, after the MF was selected (as a PUK entry's reload does):
    // the key unlock must address the PIN inside its application.
    [Fact]
    public void UnblockApplicationPinByKeyAfterTheMasterFile()
    {
        // The config is copied to a unique temp folder so the edit below leaves the shared one as
        // it was; the finally block deletes the copy.
        string config = Path.Combine(Path.GetTempPath(), "pintests-crkey-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(config);
        foreach (var f in Directory.GetFiles(Path.Combine(StandInCard.Root, "SydaTix", "config")))
            File.Copy(f, Path.Combine(config, Path.GetFileName(f)));
        string pins = Path.Combine(config, "libPinHandling.xml");
        // The Replace adds resetbycr="03" to PW.Ext's entry; if the exact attribute text is not
        // found, Replace leaves the file unchanged.
        File.WriteAllText(pins, File.ReadAllText(pins).Replace("name=\"PW.Ext\" minlen=\"6\" maxlen=\"12\"", "name=\"PW.Ext\" minlen=\"6\" maxlen=\"12\" resetbycr=\"03\""));
        try
        {
            using var h = new Host("quanevio4-idlm.xml", config: config);
            var panel = h.Open<ucPinHandling>("PW.Ext");
            h.Click(panel, "bPinInit", "470815\n470815");
            h.Card.SelectMF();
            h.Unblock(panel, "CRKEY", Host.AdminKey, "581926\n581926");
            // Reference 0x81 is checked inside its application, so the login selects it by AID
            // first.
            h.Card.SelectApplicationbyAppID("D2760000030D01");
            Assert.True(h.Card.Login(0x81, Encoding.ASCII.GetBytes("581926")).Success);
        }
        finally
        {
            Directory.Delete(config, true);
        }
    }

    [Fact]
    public void PinPadOnAReaderWithoutOneFallsBackToTheDialog()
    {
        // usePinPad is set on a reader that has no pin pad; the same dialog answers must work, and
        // the Login confirms the change went through.
        using var h = new Host("quanevio4-idlm.xml", usePinPad: true);
        var panel = h.Open<ucPinHandling>("Pin 1");
        h.Click(panel, "bPinEnter", "123456");
        Assert.Equal(NotifyImages.OK, h.Notes.Last().Image);
        h.Click(panel, "bPinChange", "123456", "470815\n470815");
        Assert.True(h.Card.Login(0x00, Encoding.ASCII.GetBytes("470815")).Success);
    }

    [Fact]
    public void HbaTransportPinThenResetWithPuk()
    {
        // On this profile the PIN is reference 0x01; init takes the transport PIN first, then the
        // new PIN twice.
        using var h = new Host("hba.xml");
        var panel = h.Open<ucPinHandling>("PIN.CH");
        h.Click(panel, "bPinInit", "654321", "470815\n470815");                 // transport PIN from the letter
        Assert.False(h.Status(0x01).NullPin);
        for (int i = 0; i < 3; i++)
            h.Click(panel, "bPinEnter", "000000");
        Assert.True(h.Status(0x01).Locked);
        // Only the PUK is given, so the counter returns to 3 and 470815 still logs in.
        h.Unblock(panel, "PUK", "12345678");                                      // PUK only: unblocks, PIN stays
        Assert.Equal(3, h.Status(0x01).RetryCount);
        Assert.True(h.Card.Login(0x01, Encoding.ASCII.GetBytes("470815")).Success);
    }

    [Fact]
    public void ChallengeResponseKeyStatusEnterAndChange()
    {
        using var h = new Host("quanevio4-idlm.xml");
        // Keys here are typed as 48 hex digits. A different key costs one try (3 to 2); the right
        // key brings the counter back to 3, and after a change the new key is accepted.
        var panel = h.Open<ucCRKeyHandling>("Admin Key");
        Assert.Equal("3", h.Values(panel)["Retry counter"]);
        h.Click(panel, "bPinEnter", "FEDCBA9876543210EFCDAB8967452301DCFE98BA54761032");
        Assert.Equal(NotifyImages.Error, h.Notes.Last().Image);
        Assert.Equal("2", h.Values(panel)["Retry counter"]);
        h.Click(panel, "bPinEnter", Host.AdminKey);
        Assert.Equal(NotifyImages.OK, h.Notes.Last().Image);
        Assert.Equal("3", h.Values(panel)["Retry counter"]);
        string newKey = "0123456789ABCDEFFEDCBA987654321089ABCDEF01234567";
        h.Click(panel, "bPinChange", Host.AdminKey, newKey + "\n" + newKey);
        h.Click(panel, "bPinEnter", newKey);
        Assert.Equal(NotifyImages.OK, h.Notes.Last().Image);
    }

    // ---- the key dialogs' boxes, typed into ----

    // The last digit typed is wrong: Backspace takes it back in the box of either dialog.
    [Fact]
    public void BackspaceInKeyDialogsTakesBackTheLastDigit()
    {
        // The typed text is the first 47 digits, a wrong "0", a backspace, then the last digit: 50
        // keys that must leave exactly AdminKey in each box.
        string keys = Host.AdminKey.Substring(0, 47) + "0\b" + Host.AdminKey.Substring(47);
        using (var enter = new CRKeyEnter("key", 24))
            Assert.Equal(new[] { Host.AdminKey }, Typed(enter, keys, "rtbCR"));
        using (var change = new CRKeyChange("key"))
            Assert.Equal(new[] { Host.AdminKey, Host.AdminKey }, Typed(change, keys, "rtbCR", "rtbCR2"));
    }

    /// <summary>
    /// Types keys into each box of the shown dialog, as the window system hands them over (key down, character,
    /// key up); returns the boxes' digits.
    /// </summary>
    private static string[] Typed(Form f, string keys, params string[] boxes)
    {
        // WndProc is protected on Control; calling it through reflection hands each message
        // straight to the box's own handling, as the message loop would.
        var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        // Showing the form creates the handles that Focus and Message.Create need.
        f.Show();
        foreach (var box in boxes.Select(n => f.Controls.Find(n, true)[0]))
        {
            box.Focus();
            foreach (char c in keys)
                foreach (var (msg, w) in new[] { (0x100, (int)char.ToUpper(c)), (0x102, (int)c), (0x101, (int)char.ToUpper(c)) })
                    wndProc.Invoke(box, new object[] { Message.Create(box.Handle, msg, (IntPtr)w, IntPtr.Zero) });
        }
        // Pending messages are processed before the texts are read.
        Application.DoEvents();
        // Spaces and line breaks are removed so only the digits are compared.
        return boxes.Select(n => f.Controls.Find(n, true)[0].Text.Replace(" ", "").Replace("\n", "")).ToArray();
    }

    // ---- the rules they rest on ----

    // Length first; Methode 1 forbids three alike, 2 a run of three up or down; a RegEx names forbidden PINs.
    [Theory]
    [InlineData(PinRuleType.Methode, 1, "", "12345", PinVerifyReturn.ToShort)]
    [InlineData(PinRuleType.Methode, 1, "", "1234567890123", PinVerifyReturn.ToLong)]
    [InlineData(PinRuleType.Methode, 1, "", "471117", PinVerifyReturn.RuledOut)]
    [InlineData(PinRuleType.Methode, 1, "", "471177", PinVerifyReturn.Ok)]
    [InlineData(PinRuleType.Methode, 2, "", "904567", PinVerifyReturn.RuledOut)]
    [InlineData(PinRuleType.Methode, 2, "", "947654", PinVerifyReturn.RuledOut)]
    [InlineData(PinRuleType.Methode, 2, "", "135790", PinVerifyReturn.Ok)]
    [InlineData(PinRuleType.RegEx, 3, "^19|^20", "199704", PinVerifyReturn.RuledOut)]
    [InlineData(PinRuleType.AlwaysOk, 0, "", "111111", PinVerifyReturn.Ok)]
    public void PinRules(PinRuleType type, int id, string expression, string pin, PinVerifyReturn expected)
    {
        // Verify gets length bounds 6 and 12: "12345" has 5 digits, giving ToShort, and 13 digits
        // give ToLong. Under Methode 1, "471117" holds 111; under Methode 2, "904567" holds the
        // upward run 456 and "947654" the downward run 765; "^19" matches 199704.
        Assert.Equal(expected, new PinRule(id, expression, true, type).Verify(pin, 6, 12));
    }

    // ---- the host: a tree, the plug-in, the dialogs answered from another thread ----

    private static ToolStripItem Button(Control panel, string name) =>
        (ToolStripItem)panel.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);

    /// <summary>
    /// Holds the tree, the plug-in and the card for one test; Click and Unblock drive panels while
    /// Answering handles the dialogs.
    /// </summary>
    private sealed class Host : IDisposable
    {
        public const string AdminKey = "0123456789ABCDEF23456789ABCDEF01456789ABCDEF0123";

        private readonly StandInCard standIn;
        private readonly TreeView tree = new TreeView();
        private readonly PinHandling plugIn = new PinHandling();
        private Control shown;
        public readonly SmartCard Card;
        public readonly List<NotifyShowEventArgs> Notes = new List<NotifyShowEventArgs>();

        public Host(string profile, bool usePinPad = false, string config = null)
        {
            // Port 35964 puts the card in reader "Virtual PCD 00 01".
            standIn = new StandInCard(profile, 35964);
            Card = new CardFactory(false).getCard(standIn.Reader);
            var ver = new VersionInformation
            {
                PathToConfig = (config ?? Path.Combine(StandInCard.Root, "SydaTix", "config")) + VersionInformation.Separator,
                Applications = Card.ListApplications().ToList(),
                QuanevioMajorVersion = Card.getMajorVersion(),
                QuanevioMinorVersion = Card.getMinorVersion(),
                UsePinPad = usePinPad,
                Language = Languages.English,
            };
            var cardNode = tree.Nodes.Add("card");
            // The handlers are attached before Init and Initialize, so panels and notices raised
            // during start-up are captured too.
            plugIn.UserControlChanged += (s, e) => shown = e.Control;
            plugIn.ShowNotify += (s, e) => Notes.Add(e);
            plugIn.GlobalCardControl += (s, e) => plugIn.GlobalCardControlEvent(e);   // what the host does
            plugIn.Init(cardNode, null);
            Assert.True(plugIn.Initialize(Card, ver));
        }

        public TreeNode Top => tree.Nodes[0].Nodes["PinHandling"];

        /// <summary>
        /// Without an AID the status is read in whatever file is currently selected.
        /// </summary>
        public PinStatus Status(byte id, string aid = null)
        {
            if (aid != null)
                Card.SelectApplicationbyAppID(aid);
            return Card.getPinStatus(id);
        }

        /// <summary>Selects the node of that name in the plug-in's tree and returns the panel it shows.</summary>
        public T Open<T>(string node) where T : Control
        {
            // Find searches all depths, so nested nodes such as PW.Ext are found; First throws
            // when no node has that name.
            var n = Top.Nodes.Find(node, true).First();
            Assert.True(plugIn.NodeSelected(n));
            // shown is set by UserControlChanged while NodeSelected runs.
            return Assert.IsType<T>(shown);
        }

        /// <summary>The rows of the panel's parameter view: name -> value.</summary>
        public Dictionary<string, string> Values(Control panel)
        {
            var rows = new Dictionary<string, string>();
            // Only the first row of each name is kept; SubItems[1] is the value column.
            foreach (var item in All(panel).OfType<ListView>().SelectMany(l => l.Items.Cast<ListViewItem>()))
                if (!rows.ContainsKey(item.Text))
                    rows[item.Text] = item.SubItems[1].Text;
            return rows;
        }

        /// <summary>
        /// Depth-first: each control comes before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>
        /// Clicks the panel's button; each answer fills the text boxes of the next dialog (lines split by \n) and
        /// presses OK. Message boxes that come up are closed.
        /// </summary>
        public void Click(Control panel, string button, params string[] answers) =>
            Answering(answers, () => Button(panel, button).PerformClick());

        /// <summary>Unblocks through the panel's drop-down item whose Tag is tag.</summary>
        public void Unblock(Control panel, string tag, params string[] answers)
        {
            var menu = (ToolStripDropDownButton)Button(panel, "bFreischalten");
            Answering(answers, () => menu.DropDownItems.Cast<ToolStripItem>().First(i => (string)i.Tag == tag).PerformClick());
        }

        private static void Answering(string[] answers, Action click)
        {
            // Forms already open are marked seen, so only windows raised by this click are
            // handled.
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            bool done = false;
            // The click blocks the test thread inside the modal dialog, so a second thread polls
            // every 100 ms, for at most 20 seconds, to answer it.
            var t = new Thread(() =>
            {
                int next = 0;
                var end = DateTime.Now.AddSeconds(20);
                while (DateTime.Now < end && !done)
                {
                    Thread.Sleep(100);
                    try
                    {
                        foreach (var f in Application.OpenForms.Cast<Form>().ToArray())
                        {
                            if (seen.Contains(f) || !f.IsHandleCreated || !f.Visible)
                                continue;
                            // Only the four dialog types take answers, in order; message boxes,
                            // and dialogs beyond the last answer, get null and are closed.
                            bool dialog = f is PasswordEnter || f is PinChange || f is CRKeyEnter || f is CRKeyChange;
                            string answer = dialog && next < answers.Length ? answers[next] : null;
                            // Invoke runs Fill on the thread that owns the form.
                            f.Invoke((Action)(() => Fill(f, answer)));
                            seen.Add(f);
                            if (answer != null)
                                next++;
                        }
                    }
                    catch (Exception)
                    {
                        // a form that closed or is not ready yet: looked at again in the next round
                    }
                }
            });
            t.Start();
            click();
            // The click returns only after every dialog it raised has closed; done then stops the
            // watcher, and Join waits for its last round.
            done = true;
            t.Join();
        }

        /// <summary>Fills the text boxes with the lines of answer and presses OK; no answer closes the form.</summary>
        private static void Fill(Form f, string answer)
        {
            if (answer == null)
            {
                f.Close();
                return;
            }
            // Boxes are filled in tab order; extra lines are ignored, and boxes without a line
            // keep their text.
            var boxes = All(f).Where(c => c is TextBoxBase).OrderBy(c => c.TabIndex).ToArray();
            var lines = answer.Split('\n');
            for (int i = 0; i < boxes.Length && i < lines.Length; i++)
                boxes[i].Text = lines[i];
            // AcceptButton is used when set, else the first button whose DialogResult is OK.
            var ok = (Button)f.AcceptButton ?? All(f).OfType<Button>().First(b => b.DialogResult == DialogResult.OK);
            // PerformClick has no effect on a disabled button, so OK is enabled before it is
            // pressed.
            ok.Enabled = true;
            ok.PerformClick();
        }

        public void Dispose()
        {
            // Disposing StandInCard ends the card process.
            tree.Dispose();
            standIn.Dispose();
        }
    }
}
