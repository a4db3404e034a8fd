// Stand-ins for the instrument's front-panel keys and touch screen (devices that can't be had here).
using System;
using System.Windows.Forms;

namespace KeyControl
{
    /// <summary>
    /// Front-panel keys. The stand-in has no key thread.
    /// </summary>
    public static class KeyControl
    {
        /// <summary>
        /// Ends the key thread; the stand-in starts none, so there is nothing to end.
        /// </summary>
        public static void TerminateKeyControlThread()
        {
        }
    }
}

namespace Agilent.B1500.GuiModels
{
    /// <summary>
    /// The touch screen of a form. The stand-in only keeps its setting.
    /// </summary>
    public class TouchPanel : IDisposable
    {
        private Form form;

        public TouchPanel(Form form)
        {
            this.form = form;
        }

        /// <summary>
        /// Whether touch input is switched off.
        /// </summary>
        public bool AssertingOff { get; set; }

        public void Dispose()
        {
            form = null;
        }
    }
}
