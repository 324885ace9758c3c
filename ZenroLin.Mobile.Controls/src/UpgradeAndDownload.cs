/*
 * Runs the upgrade check from the login form. It first defers to a background upgrade or to an
 * installer that is already downloaded, and otherwise runs Upgrade.Ensure while a Download window
 * reports progress. A static flag blocks a second run while one is active and is cleared after
 * both success and failure. Progress and status callbacks reach the window through Invoke, and the
 * window stays hidden until the first progress value arrives.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Exceptions;
namespace ZenroLin.Mobile.Controls {
    using ZenroLin.Mobile.Core;

    internal class UpgradeAndDownload {
        private static bool Upgrading { get; set; }
        public static void EnsureUpgrades(LoginForm form) {
            if(Core.Upgrade.BackgroundUpgrading) {
                MessageBox.Show(form, "Background upgrade in progress.", "Cannot Continue", 30);
                return;
            }
            if(Core.Upgrade.NeedToRunInstaller) {
                if(MessageBox.Show("Upgrade has already been downloaded. Install now?", "Install Now", MessageBoxButtons.YesNo,
    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                    Core.Upgrade.RunUpgradePackageInstaller();
                }
                return;
            }

            // A run starts only when both this class's flag and the core's own upgrade state are
            // clear.
            if(Upgrading) return;
            if(Core.Upgrade.Upgrading) return;
            try {
                Upgrading = true;
                using(Download dl = new Download()) {
                    // Invoke needs the window a CF form has from construction; Mono's WinForms
                    // creates it only when asked.
                    IntPtr handle = dl.Handle;
                    Action setupDownload = () => {
                        dl.Show();
                        dl.TopMost = true;
                        dl.BringToFront();
                        Application.DoEvents();
                    };
                    Action<int> progressCallback = a => dl.Invoke(new Action(() => {
                        // The window is shown lazily, so a run that never reports progress never
                        // displays it.
                        if(!dl.Visible) setupDownload();
                        dl.Progress = a;
                    }));
                    Action<string> progressStatusCallback = status => {
                        Action a = () => {
                            dl.Status = status;
                        };
                        dl.Invoke(a);
                    };
                    Upgrade.Ensure(progressCallback, progressStatusCallback);
                    Action closeDownload = () => {
                        dl.Close();
                        Application.DoEvents();
                    };
                    // The window is closed only after Ensure returns, and through Invoke like the
                    // progress updates.
                    dl.Invoke(closeDownload);
                }
                Upgrading = false;
            }
            catch(Exception Ex) {
                // Clearing the flag on failure as well lets a later login try the upgrade again.
                Upgrading = false;
                Exceptions.ExceptionHandling.HandleException(Ex, false);
            }
        }
    }
}
