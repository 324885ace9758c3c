using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Core;
using CoreMessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Tests
{
    // Runs one issued work item as a driver does from the work list: driver1 logged in on a newly
    // provisioned database, the item's row tapped at each level down from its root, Next. A "user"
    // thread then works each screen the item opens: the test's own action, or by default every
    // empty text box typed "1", a choice made in every combo box, a stroke drawn on every signature
    // pad, then Next. A screen still open after 20 s is cancelled and reported as stuck.
    internal static class WorkItemRunner
    {
        public class Result
        {
            public int Status;
            public IWorkItem WorkItem;
            public List<string> Screens = new List<string>();
            public List<string> Messages;
            public List<string> Errors;
            public bool Stuck;
            /// <summary>The synchronised tables whose rows the run inserted or changed.</summary>
            public List<string> Changed;

            /// <summary>Asserts the item completed, nothing stuck or failed, and the tables were written.</summary>
            public void AssertCompleted(params string[] tables)
            {
                Assert.True(Status == 5 && !Stuck && Errors.Count == 0, ToString());
                foreach (string table in tables)
                    Assert.Contains(table, Changed);
            }

            public override string ToString() =>
                "status " + Status + (Stuck ? ", stuck" : "") + "; screens: " + string.Join(", ", Screens) + "; messages: "
                + string.Join(" / ", Messages.Distinct()) + "; errors: " + string.Join(" / ", Errors) + "; changed: " + string.Join(", ", Changed);
        }

        private static readonly object sync = new object();
        private static Func<Form, bool> user;
        private static Result current;
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<Form, DateTime> opened = new System.Collections.Concurrent.ConcurrentDictionary<Form, DateTime>();

        static WorkItemRunner()
        {
            TestHost.Init();
            new Thread(Watch) { IsBackground = true }.Start();
        }

        /// <summary>A seeded work item: 22222222-0000-4000-8000-00000000000n.</summary>
        public static Guid Item(int n) => new Guid("22222222-0000-4000-8000-" + n.ToString("000000000000"));

        /// <summary>Runs the work item; the user action gets each screen on the UI thread and
        /// returns true when it has finished with it (null: the default user).</summary>
        public static Result Run(Guid workItem, Func<Form, bool> userAction = null, params KeyValuePair<string, string>[] settings)
        {
            TestHost.Provision("driver1", "pass1");
            DataAccess.PopulateCurrentUser();
            GlobalData.LoginProcessComplete = true;
            var undo = new List<IDisposable> { TestHost.Setting("ShowWorkListOnWorkItemCompletion", "true") };
            undo.AddRange(settings.Select(s => TestHost.Setting(s.Key, s.Value)));
            string log = ExceptionHandling.ExceptionLogFileNameFullPath;
            long logged = File.Exists(log) ? new FileInfo(log).Length : 0;
            TestHost.TakeMessages();
            TestHost.TakeUiErrors();
            var result = new Result();
            long before = DataAccess.ExecuteScalar<long>("SELECT Bsn FROM __sysTxState");
            try
            {
                Tap(workItem);
                result.WorkItem = WIController.Current.CurrentWorkItem;
                opened.Clear();
                lock (sync) { user = userAction ?? Fill; current = result; }
                WIController.Current.Work();
            }
            finally
            {
                lock (sync) { user = null; current = null; }
                undo.Reverse(); // a key given here that the runner sets too gets back its value from before
                undo.ForEach(u => u.Dispose());
                TestHost.DatabaseChanged();
            }
            result.Status = TestHost.LocalStatus(workItem);
            result.Changed = DataAccess.ExecuteObjectArrayList("SELECT TableName FROM __sysSyncArticles").Select(t => (string)t[0])
                .Where(t => DataAccess.ExecuteScalar<int>("SELECT count(*) FROM [" + t + "] WHERE __sysInsertTxBsn > " + before + " OR __sysChangeTxBsn > " + before) > 0).ToList();
            result.Messages = TestHost.TakeMessages();
            result.Errors = TestHost.TakeUiErrors().Concat(LoggedSince(log, logged)).ToList();
            return result;
        }

        /// <summary>Makes the item current as the work list does when its row is tapped, from the
        /// root down.</summary>
        private static void Tap(Guid workItem)
        {
            var chain = new List<Guid> { workItem };
            for (object parent; (parent = TestHost.ServerStore("SELECT ParentWorkItemGuid FROM WorkItems WHERE WorkItemGuid = @p0", chain[0].ToString())) != null && !(parent is DBNull);)
                chain.Insert(0, new Guid(parent.ToString()));
            WIController.Current.Reload(null, true, false, Guid.Empty);
            for (int i = 0; i < chain.Count; i++)
            {
                if (i > 0) WIController.Current.Down();
                WorkItemsData data = WIController.Current.CurrentWorkItemsData;
                int index = data.WorkItems.FindIndex(w => w.WorkItemGuid == chain[i]);
                Assert.True(index >= 0, "not listed: " + chain[i]);
                if (index != WIController.Current.CurrentWorkItemDataIndex) data.SetCurrentWorkItemDataIndex(index, 0);
            }
            Assert.Equal(workItem, WIController.Current.CurrentWorkItem.WorkItemGuid);
        }

        /// <summary>The default user: fills what is empty, then Next.</summary>
        public static bool Fill(Form form)
        {
            foreach (Control c in Descendants(form))
            {
                if (c is TextBox box && box.Text == "" && !box.ReadOnly && box.Enabled) box.Text = "1";
                else if (c is ComboBox combo && combo.SelectedIndex < 0 && combo.Items.Count > 0) combo.SelectedIndex = 0;
                else if (c is DrawControl pad && !pad.HasValue) pad.Load(new[] { new[] { new Point(5, 5), new Point(40, 30), new Point(80, 10) } });
            }
            (form as IWorkItemForm)?.Next();
            return true;
        }

        public static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        public static T Find<T>(Form form, string name = null) where T : Control =>
            Descendants(form).OfType<T>().First(c => name == null || c.Name == name);

        private static void Watch()
        {
            var done = new System.Collections.Concurrent.ConcurrentDictionary<Form, bool>();
            var cancelled = new System.Collections.Concurrent.ConcurrentDictionary<Form, bool>();
            while (true)
            {
                Thread.Sleep(300);
                Func<Form, bool> act;
                Result result;
                lock (sync) { act = user; result = current; }
                if (act == null) { done.Clear(); cancelled.Clear(); continue; }
                try
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (!form.Visible || !form.IsHandleCreated || form.IsDisposed || form is CoreMessageBox) continue;
                        if (!opened.ContainsKey(form))
                        {
                            opened[form] = DateTime.Now;
                            result.Screens.Add(form.GetType().Name.Split('`')[0] + ":" + string.Join("+",
                                Descendants(form).Select(c => c.GetType().Name).Where(n => n.EndsWith("Control") && n != "HeaderControl").Distinct()));
                        }
                        if (DateTime.Now - opened[form] > TimeSpan.FromSeconds(20))
                        {
                            if (cancelled.TryAdd(form, true))
                            {
                                result.Stuck = true;
                                form.BeginInvoke(new Action(() => { form.DialogResult = DialogResult.Cancel; form.Close(); }));
                            }
                            continue;
                        }
                        if (done.ContainsKey(form)) continue;
                        form.BeginInvoke(new Action(() => { if (!form.IsDisposed && !done.ContainsKey(form) && act(form)) done[form] = true; }));
                    }
                }
                catch (Exception) { } // a form closed meanwhile
            }
        }

        private static IEnumerable<string> LoggedSince(string log, long offset)
        {
            if (!File.Exists(log)) return new string[0];
            using (var stream = File.OpenRead(log))
            {
                stream.Seek(offset, SeekOrigin.Begin);
                string text = new StreamReader(stream).ReadToEnd();
                // Windows CE's COM imaging factory is absent here (README): those entries are expected.
                return text.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(e => e.Contains(" UTC ") && !e.Contains("FindIImage") && !e.Contains("ole32"))
                    .Select(e => string.Join(" ", e.Split('\n').Where(l => l.Contains(" UTC ") || l.Contains(" at ZenroLin")).Take(4)).Trim());
            }
        }
    }
}
