/*
 * Describes the form that hosts a work item: navigation through Next, Cancel, CloseForm and three
 * Reject variants, a Print event with ShowPrint, and an instruction banner whose text, colours,
 * icon and font can be changed. IsDisposed lets callers check the form before touching it.
 */
using System;
using System.Drawing;

namespace ZenroLin.Mobile.Core
{
    public interface IWorkItemForm
    {
        #region Methods

        IWorkItem WorkItem { get; set; }
        void Reject();
        void Reject(bool rejectAndNext);
        void RejectParent(bool rejectAndNext);
        void Cancel();
        void Next();
        void CloseForm();
        event EventHandler Print;
        void ShowPrint();
        void InstructionSetBigFontAndBold();
        void InstructionSetDefaultFont();
        Color InstructionBackColor { get; set; }
        Color InstructionForeColor { get; set; }
        Image InstructionIcon { get; set; }
        string Instruction { get; set; }
        bool IsDisposed { get; }
        void Refresh();

        #endregion Methods
    }
}
