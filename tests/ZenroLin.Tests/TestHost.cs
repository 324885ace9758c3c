using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Core.Push;
using ZenroLin.Mobile.Core.WebCompression;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Sync;
using ZenroLin.Shared.Core;
using CoreMessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Tests
{
    // What the tests share, set up as the program sets itself up: the zhttp: scheme Run registers, a
    // database provisioned from the server stand-in, settings changed in the live AppConfig
    // dictionary. Message boxes are answered (OK, or YesNoAnswer to a question) and their text kept: nobody is there to tap them.
    internal static class TestHost
    {
        public static readonly Guid Driver1 = new Guid("11111111-0000-4000-8000-000000000001");
        public static readonly Guid Trip = new Guid("22222222-0000-4000-8000-000000000001");

        private static readonly List<string> shown = new List<string>();
        private static readonly List<Exception> uiErrors = new List<Exception>();
        private static string provisionedFor;

        static TestHost()
        {
            ZHttpProtocol.Register();
            // Without a handler Mono's WinForms ends the program (Application.Exit) at an exception
            // in a window's message handler; the tests keep it to report it instead.
            Application.ThreadException += (s, e) => { lock (uiErrors) uiErrors.Add(e.Exception); };
            new Thread(AnswerMessageBoxes) { IsBackground = true }.Start();
        }

        public static void Init() { }

        /// <summary>What the "user" answers to a Yes/No question (other boxes get OK).</summary>
        public static DialogResult YesNoAnswer = DialogResult.Yes;

        /// <summary>The texts of the message boxes shown since the last call, and forgets them.</summary>
        public static List<string> TakeMessages() => Take(shown, m => m);

        /// <summary>The exceptions raised while the UI handled its messages (painting, clicks),
        /// since the last call.</summary>
        public static List<string> TakeUiErrors() => Take(uiErrors, e => e.GetType().Name + ": " + e.Message + e.StackTrace);

        private static List<string> Take<T>(List<T> list, Func<T, string> text)
        {
            lock (list) { var result = list.Select(text).ToList(); list.Clear(); return result; }
        }

        private static void AnswerMessageBoxes()
        {
            var answered = new HashSet<Form>();
            while (true)
            {
                Thread.Sleep(100);
                try
                {
                    answered.RemoveWhere(f => f.IsDisposed);
                    foreach (var box in Application.OpenForms.Cast<Form>().OfType<CoreMessageBox>().ToList())
                    {
                        if (!box.Visible || !box.IsHandleCreated || box.IsDisposed || answered.Contains(box)) continue;
                        bool yesNo = box.MessageBoxButtons == MessageBoxButtons.YesNo || box.MessageBoxButtons == MessageBoxButtons.YesNoCancel;
                        box.BeginInvoke(new Action(() => { lock (shown) shown.Add(box.Messsage); box.DialogResult = yesNo ? YesNoAnswer : DialogResult.OK; }));
                        answered.Add(box);
                    }
                }
                catch (Exception) { } // the list of open forms changed, or a box closed meanwhile
            }
        }

        /// <summary>Logs the user in against the server stand-in and provisions a new local
        /// database for him, as the login does on a device without one.</summary>
        public static void Provision(string user, string password)
        {
            LoginResult login = DataAccess.Login(user, password);
            Assert.True(login.Success(), login.Message);
            // the backup is named by the second: an earlier backup may have taken the name, or this
            // one may take the name of a login's backup that follows in the same second
            DeleteBackups();
            DataAccess.BackupDeleteDatabase();
            DeleteBackups();
            provisionedFor = null;
            Assert.True(new ClientDatabaseProvisioning().Provision(), "provisioning failed");
            provisionedFor = user;
        }

        private static void DeleteBackups()
        {
            foreach (string backup in Directory.GetFiles(AppConfig.BackupDBPath, "ZenroLinDb_*.bak"))
                File.Delete(backup);
        }

        /// <summary>Driver1 logged in with the database the server issues (provisioned anew when a
        /// test changed it).</summary>
        public static void LoggedInDriver1()
        {
            if (provisionedFor != "driver1" || !DataAccess.LocalDatabaseExists())
                Provision("driver1", "pass1");
            else
                Assert.True(DataAccess.Login("driver1", "pass1").Success());
        }

        /// <summary>The program's one login form.</summary>
        public static Form LoginForm() =>
            (Form)typeof(SingletonStyledForm<>).MakeGenericType(typeof(ZenroLinApplication).Assembly.GetType("ZenroLin.Mobile.Controls.LoginForm"))
                .GetProperty("Instance").GetValue(null, null);

        /// <summary>Ends what a login opened: the main menus, the login form (null: closed already), the push listener.</summary>
        public static void EndSession(Form login)
        {
            foreach (var menu in StyledForm.GetStaticReferences(typeof(MainMenuForm)).Where(f => !f.IsDisposed))
                menu.Close();
            login?.Close();
            PushListener.Current.Stop();
            GlobalData.LoginProcessComplete = false;
        }

        /// <summary>Marks the local database as changed, so the next test provisions anew.</summary>
        public static void DatabaseChanged() { provisionedFor = null; }

        /// <summary>Sets (or, with null, removes) a setting in the live configuration until disposed.</summary>
        public static IDisposable Setting(string key, string value)
        {
            string old;
            bool had = AppConfig.Config.TryGetValue(key, out old);
            Set(key, value);
            return new Undo(() => Set(key, had ? old : null));
        }

        private static void Set(string key, string value)
        {
            if (value == null) AppConfig.Config.Remove(key);
            else AppConfig.Config[key] = value;
            // AllowedUserTypes keeps the list it parsed first; the program reads App.config once.
            if (key == "AllowedUserTypes")
                typeof(AppConfig).GetField("allowedUserTypes", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>A data service URL on 127.0.0.1 where nothing listens.</summary>
        public static string UnreachableServiceUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/ZenroLinService/Data.asmx";
        }

        /// <summary>A new empty folder under the temp folder.</summary>
        public static string TempFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zenrolin-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>The root of the repository (it holds stubs/server).</summary>
        public static string RepositoryRoot =>
            Path.GetFullPath(Path.Combine(AppConfig.ApplicationStartupPath, "../../../../.."));

        /// <summary>Runs SQL (values as @p0, @p1, ...) on the server stand-in's store, as an edit
        /// of the store by hand while the server runs.</summary>
        public static object ServerStore(string sql, params object[] values)
        {
            string db = Path.Combine(RepositoryRoot, "stubs/server/App_Data/server.db");
            using (var con = new SqliteConnection("Data Source=" + db + ";BinaryGUID=False"))
            using (var cmd = con.CreateCommand())
            {
                con.Open();
                cmd.CommandText = "PRAGMA busy_timeout = 30000";
                cmd.ExecuteNonQuery();
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.Add(new SqliteParameter("@p" + i, values[i] ?? DBNull.Value));
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>The server's open (not completed, rejected, closed or deleted), not ad hoc work
        /// items of driver1 under the parent (null: the roots).</summary>
        public static int ServerOpenWorkItems(Guid? parent) =>
            Convert.ToInt32(ServerStore(@"SELECT count(*) FROM WorkItems WHERE UserGuid = @p0 AND WorkItemStatusID NOT IN (5,6,7,8)
                AND IsAdHoc = 0 AND ((@p1 IS NULL AND ParentWorkItemGuid IS NULL) OR ParentWorkItemGuid = @p1)", Driver1.ToString(), parent?.ToString()));

        /// <summary>Adds a work item of the Manual type to the local database.</summary>
        public static Guid AddLocalWorkItem(string name, Guid? parent, int orderIndex)
        {
            Guid guid = Guid.NewGuid();
            var values = new Dictionary<string, object>
            {
                { "WorkItemGuid", guid }, { "WorkItemName", name }, { "WorkItemTypeID", 0 }, { "WorkItemSystemTypeID", 0 },
                { "OrderIndex", orderIndex }, { "UserGuid", GlobalData.CurrentUser.UserGuid }, { "ParentWorkItemGuid", parent },
                { "WorkItemStatusID", 1 }, { "IsAdHoc", false }, { "CanReject", false }, { "NotifyOnStatusChanged", false },
                { "CreationDate", DateTime.UtcNow },
            };
            values.Insert("WorkItems");
            DatabaseChanged();
            return guid;
        }

        public static int LocalStatus(Guid workItem) =>
            DataAccess.ExecuteScalar<int>(string.Format(QueryHelper.WorkItem_Select_WorkItemStatus, workItem));

        private class Undo : IDisposable
        {
            private readonly Action action;
            public Undo(Action action) { this.action = action; }
            public void Dispose() => action();
        }
    }
}
