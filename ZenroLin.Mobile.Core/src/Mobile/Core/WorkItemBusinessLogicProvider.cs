using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZenroLin.Exceptions;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// Hands work item status changes to the IWorkItemBusinessLogic implementations of the work
    /// item assemblies (the core one and the client's). One instance of each is created and kept
    /// until the client assembly changes.
    /// </summary>
    public static class WorkItemBusinessLogicProvider
    {
        private static readonly object lockObject = new object();
        private static List<IWorkItemBusinessLogic> businessLogics;
        private static Assembly businessLogicsClientAssembly;

        private static List<IWorkItemBusinessLogic> BusinessLogics
        {
            get
            {
                lock (lockObject)
                {
                    if (businessLogics == null || businessLogicsClientAssembly != WorkItemProvider.ClientWIAssembly)
                    {
                        businessLogicsClientAssembly = WorkItemProvider.ClientWIAssembly;
                        businessLogics = WorkItemProvider.GetTypes(typeof(IWorkItemBusinessLogic))
                            .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                            .Select(t => (IWorkItemBusinessLogic)Activator.CreateInstance(t))
                            .ToList();
                    }
                    return businessLogics;
                }
            }
        }

        /// <summary>
        /// Calls every business logic in turn; a failing one is reported and the others still run.
        /// </summary>
        public static void OnWorkItemStatusChange(IWorkItem item, enumWorkItemStatusses state)
        {
            foreach (IWorkItemBusinessLogic businessLogic in BusinessLogics)
            {
                try
                {
                    businessLogic.OnWorkItemStatusChange(item, state);
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(ex);
                }
            }
        }
    }
}
