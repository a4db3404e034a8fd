using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.B1500.GuiModels
{
    /// <summary>
    /// The soft-key panel: a column of buttons, one per item of the current page; a button
    /// performs its item's Click. A page holds as many keys as fit the panel's height.
    /// </summary>
    public class SoftKeyPanel : UserControl, IItemizer
    {
        private const int keyHeight = 48;

        private int currentPage = 1;
        private MenuItem[] items;

        /// <summary>
        /// The page shown, from 1.
        /// </summary>
        public int CurrentPage
        {
            set
            {
                currentPage = value;
                LayoutKeys();
            }
        }

        public MenuItem[] Items
        {
            get { return items; }
            set
            {
                items = value;
                LayoutKeys();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            LayoutKeys();
        }

        /// <summary>
        /// Rebuilds the buttons of the current page, from any thread.
        /// </summary>
        private void LayoutKeys()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(LayoutKeys));
                return;
            }
            // Disposing a key removes it from the panel and frees its window.
            while (Controls.Count > 0) Controls[0].Dispose();
            if (items == null) return;
            int perPage = Math.Max(1, Height / keyHeight);
            int first = (Math.Max(1, currentPage) - 1) * perPage;
            for (int i = first; i < items.Length && i < first + perPage; i++)
            {
                MenuItem item = items[i];
                Button key = new Button();
                key.Text = item.Text.Replace("&", string.Empty);
                key.Enabled = item.Enabled;
                key.Bounds = new Rectangle(2, (i - first) * keyHeight + 2, Width - 4, keyHeight - 4);
                key.Click += delegate { item.PerformClick(); };
                Controls.Add(key);
            }
        }
    }
}
