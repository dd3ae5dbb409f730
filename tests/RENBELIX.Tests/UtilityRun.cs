using HarmonyLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace RENBELIX.Tests
{
    /// <summary>
    /// Runs the utility as a user starts it (Program.Main, with or without a launch URL) in an
    /// AppDomain of its own, where it is the entry assembly, with the USB token stand-in in; the
    /// returned Window acts and looks for the officer: clicks, texts, and the messages shown.
    /// </summary>
    public sealed class UtilityRun : IDisposable
    {
        public static readonly string Folder = Path.GetDirectoryName(typeof(UtilityRun).Assembly.Location);
        public static readonly string Root = FindRoot(Folder);
        public static readonly string Token1 = Path.Combine(Root, "stubs", ".out", "token.pfx");
        public static readonly string Token2 = Path.Combine(Root, "stubs", ".out", "token2.pfx");

        private readonly AppDomain domain;
        public readonly Window Window;

        public UtilityRun(string tokenImage, params string[] args)
        {
            string appExe = Path.Combine(Folder, "RENBELIX.UI.WinFormsApp.exe");
            domain = AppDomain.CreateDomain("utility", null, new AppDomainSetup { ApplicationBase = Folder, ConfigurationFile = appExe + ".config" });
            Window = (Window)domain.CreateInstanceFromAndUnwrap(typeof(Window).Assembly.Location, typeof(Window).FullName);
            Window.Start(appExe, args, tokenImage);
        }

        public void Dispose()
        {
            Window.Close();
            AppDomain.Unload(domain);
        }

        /// <summary>Empties the job's folder at the portal stand-in, so a test reads only what its own run left there, and returns where the portal writes what it found.</summary>
        public static string PortalResults(string job)
        {
            string store = Path.Combine(RENBELIX.Portal.Portal.Store, job);
            if (Directory.Exists(store))
                Directory.Delete(store, true);
            return Path.Combine(store, "results.txt");
        }

        private static string FindRoot(string folder)
        {
            while (!File.Exists(Path.Combine(folder, "RENBELIX.slnx")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }
    }

    /// <summary>Lives in the utility's AppDomain; every call from the test crosses to it.</summary>
    public class Window : MarshalByRefObject
    {
        private static readonly List<string> messages = new List<string>();
        private Thread main;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(string appExe, string[] args, string tokenImage)
        {
            UsbToken.Token.Insert(tokenImage, "1234");
            Harmony harmony = new Harmony("renbelix.tests.window");
            foreach (MethodInfo show in typeof(MessageBox).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name == "Show"))
                harmony.Patch(show, prefix: new HarmonyMethod(typeof(Window).GetMethod(nameof(Answer), BindingFlags.NonPublic | BindingFlags.Static)));
            // The end of Program.Main stands for the end of the process, which frees its named mutex.
            Assembly app = Assembly.LoadFrom(appExe);
            harmony.Patch(app.EntryPoint, finalizer: new HarmonyMethod(typeof(Window).GetMethod(nameof(EndOfProcess), BindingFlags.NonPublic | BindingFlags.Static)));
            main = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(appExe, args));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
        }

        /// <summary>The officer reads each message and answers OK, or Yes where asked.</summary>
        private static bool Answer(object[] __args, ref DialogResult __result)
        {
            string text = __args.OfType<string>().FirstOrDefault();
            lock (messages)
                messages.Add(text);
            __result = __args.OfType<MessageBoxButtons>().Any(b => b == MessageBoxButtons.YesNo || b == MessageBoxButtons.YesNoCancel) ? DialogResult.Yes : DialogResult.OK;
            return false;
        }

        private static void EndOfProcess()
        {
            Mutex mutex = (Mutex)AccessTools.Field(Assembly.GetEntryAssembly().EntryPoint.DeclaringType, "mutex").GetValue(null);
            mutex.ReleaseMutex();
            mutex.Dispose();
        }

        public string[] Messages
        {
            get { lock (messages) return messages.ToArray(); }
        }

        /// <summary>Waits for a message that contains the text and returns it, or null.</summary>
        public string WaitForMessage(string part, int seconds = 60)
        {
            return Wait(() => Messages.FirstOrDefault(m => m != null && m.Contains(part)), seconds);
        }

        public bool IsOpen
        {
            get { return Form != null; }
        }

        public bool WaitForWindow(int seconds = 60)
        {
            return Wait(() => Form != null && Form.IsHandleCreated ? "open" : null, seconds) != null;
        }

        public bool HasEnded(int seconds = 60)
        {
            return main.Join(seconds * 1000);
        }

        public void Click(string name)
        {
            OnWindow(() => ((Button)Find(name)).PerformClick());
        }

        public string Text(string name)
        {
            return OnWindow(() => Find(name)?.Text);
        }

        public bool Visible(string name)
        {
            return OnWindow(() => Find(name).Visible);
        }

        public void SelectTab(string name)
        {
            OnWindow(() => ((TabControl)Find("tabDigitalFileInfo")).SelectedTab = (TabPage)Find(name));
        }

        public void Choose(string comboName, int index)
        {
            OnWindow(() => ((ComboBox)Find(comboName)).SelectedIndex = index);
        }

        public string[] Items(string comboName)
        {
            return OnWindow(() => ((ComboBox)Find(comboName)).Items.Cast<object>().Select(i => i.ToString()).ToArray());
        }

        public void Close()
        {
            Form form = Form;
            try
            {
                if (main.IsAlive && form != null)
                    form.Invoke(new Action(form.Close));
            }
            catch (Exception e) when (e is InvalidOperationException || e is ObjectDisposedException)
            {
                // the window closed itself meanwhile
            }
            main.Join(30000);
        }

        private static Form Form
        {
            get { return System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "DigitalSignMaster"); }
        }

        private static Control Find(string name)
        {
            return Form.Controls.Find(name, true).FirstOrDefault();
        }

        private static void OnWindow(Action action)
        {
            OnWindow(() => { action(); return true; });
        }

        private static T OnWindow<T>(Func<T> func)
        {
            while (true)
            {
                Form form = Wait(() => Form != null && Form.IsHandleCreated ? Form : null, 30);
                try
                {
                    return (T)form.Invoke(func);
                }
                catch (InvalidOperationException) when (!form.IsHandleCreated)
                {
                    // the window was making its handle anew: try again on the new one
                    Thread.Sleep(100);
                }
            }
        }

        private static T Wait<T>(Func<T> probe, int seconds) where T : class
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            T found;
            while ((found = probe()) == null && DateTime.Now < end)
                Thread.Sleep(100);
            return found;
        }

        /// <summary>The texts of every control inside the named one (what the officer reads there).</summary>
        public string[] Texts(string name)
        {
            return OnWindow(() => Inside(Find(name)).Select(c => c.Text).ToArray());
        }

        private static IEnumerable<Control> Inside(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Inside(c)));
        }

        /// <summary>The values of one column of a grid, row by row.</summary>
        public string[] Cells(string gridName, int column)
        {
            return OnWindow(() => ((DataGridView)Find(gridName)).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value?.ToString()).ToArray());
        }

        /// <summary>Clicks the content of a grid cell (for example its button).</summary>
        public void ClickCell(string gridName, int column, int row)
        {
            OnWindow(() => AccessTools.Method(typeof(DataGridView), "OnCellContentClick").Invoke(Find(gridName), new object[] { new DataGridViewCellEventArgs(column, row) }));
        }

        /// <summary>Clicks a grid's column header: Windows reports it to the window's handler as a content click on row -1 (Mono's grid does not).</summary>
        public void ClickColumnHeader(string gridName, string handler, int column)
        {
            OnWindow(() => AccessTools.Method(Form.GetType(), handler).Invoke(Form, new object[] { Find(gridName), new DataGridViewCellEventArgs(column, -1) }));
        }
    }
}
