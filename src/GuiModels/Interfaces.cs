using System;
using System.Windows.Forms;

namespace Agilent.B1500.GuiModels
{
    /// <summary>
    /// The soft-key panel: shows the keys of the current page; a pressed key runs its item.
    /// </summary>
    public interface IItemizer
    {
        /// <summary>
        /// The keys; pressing one performs its Click. Null for none.
        /// </summary>
        MenuItem[] Items { get; set; }
    }

    /// <summary>
    /// An operator that puts its keys on a soft-key panel.
    /// </summary>
    public interface IItemizing
    {
        void SetItemizer(IItemizer itemizer);
    }

    /// <summary>
    /// Shows errors to the user.
    /// </summary>
    public interface IMessenger
    {
        void Notify(Exception e);
    }

    /// <summary>
    /// A progress window.
    /// </summary>
    public interface IProgressIndicator
    {
        void Begin(int minimum, int maximum);
        void SetCancelVisible(bool visible);

        /// <summary>
        /// Steps, shows the text and processes pending window events.
        /// </summary>
        void PerformStepEvents(string text);

        void End();
    }
}
