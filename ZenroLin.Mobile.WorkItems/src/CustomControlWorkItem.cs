/*
 * Hosts a control chosen by type name as a work item. The control is created on first use from
 * ControlType. It is looked up in ControlAssembly when that is given, or else in the client and
 * then the core work item assemblies. Showing, validation, rejection, saving and deleting are all
 * delegated to it. DoWork shows it docked in a modal form and flags the work item as cancelled
 * unless the dialog returns OK.
 */
using System;
using System.Reflection;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.CustomControl)]
    public class CustomControlWorkItem : WorkItemBase
    {
        protected WorkItemForm<System.Windows.Forms.Control> wi;
        public string ControlType { get; set; }
        public string ControlAssembly { get; set; }
        /// <summary>
        /// Cached instance built by MyControl; it stays null while both ControlAssembly and
        /// ControlType are empty, and MyControl then returns null.
        /// </summary>
        private IWorkItemCustomControl myControl;
        private IWorkItemCustomControl MyControl
        {
            get
            {
                if (myControl == null)
                {
                    if (!string.IsNullOrEmpty(ControlAssembly))
                        myControl = (IWorkItemCustomControl)Activator.CreateInstance(Assembly.Load(ControlAssembly).GetType(ControlType));
                    else if (!string.IsNullOrEmpty(ControlType))
                    {
                        // Without an assembly name the client assembly is searched first, so a
                        // client type with the same full name wins over the core one.
                        Type type = WorkItemProvider.ClientWIAssembly.GetType(ControlType, false);
                        if (type == null)
                        {
                            type = WorkItemProvider.CoreWIAssebly.GetType(ControlType, false);
                        }
                        if (type == null)
                        {
                            throw new Exception(string.Format("Could not find type '{0}'. Try specifying the control's assembly.", ControlType));
                        }
                        myControl = (IWorkItemCustomControl)Activator.CreateInstance(type);
                    }
                }
                return myControl;
            }
        }
        protected override void DoWork()
        {
            try
            {
                MyControl.CurrentWorkItem = this;
                System.Windows.Forms.Control c = MyControl as System.Windows.Forms.Control;
                c.Dock = System.Windows.Forms.DockStyle.Fill;
                wi = WorkItemForm.GetWIForm<System.Windows.Forms.Control>(this, c);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                if (wi.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the form is passed to ExceptionHandling
                // rather than thrown, and Cancel is left unchanged.
                ExceptionHandling.HandleException(ex);
            }
        }

        public override bool IsValid()
        {
            return MyControl.IsValid();
        }

        public override bool Reject(bool confirm)
        {
            return MyControl.Reject(confirm);
        }

        public override void Save()
        {
            try
            {
                this.MyControl.Save();

            }
            catch (Exception exc)
            {
                // The user is told to redo the form, and the exception is then passed to
                // ExceptionHandling instead of being rethrown.
                MessageBox.Show(string.Format("Save Failed: {0}. Please recomplete the form and try again.", exc));
                ExceptionHandling.HandleException(exc);
            }
        }

        public override void Delete()
        {
            MyControl.Delete();
        }

    }
}
