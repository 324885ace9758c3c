/*
 * Small opt-in contracts for work items and their hosts: string-keyed title templates, menu items,
 * a comparable string key, printing, handler removal and saving dirty state. IDynamicFormWorkItem
 * and ISupportSaveDirty extend IWorkItem; the other four stand alone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenroLin.Mobile.Core
{
    public interface IDynamicFormWorkItem : IWorkItem
    {
        Dictionary<String, String> TitleTemplates { get; }
    }
    public interface IHasMenuItems
    {
        MenuItem[] GetMenuItems();
    }
    public interface IKey : IComparable
    {
        string Key { get; }
    }

    public interface IPrintWorkItem
    {
        void Print();
    }

    public interface IRemoveHandlers
    {
        void RemoveHandlers();
    }

    public interface ISupportSaveDirty : IWorkItem
    {
        void SaveDirty();
    }
}
