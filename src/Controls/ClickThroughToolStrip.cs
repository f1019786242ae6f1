/*
 * Tool strip whose buttons respond to the same click that activates an inactive window, instead of
 * that first click being swallowed by activation.
 */
using System;
using System.Windows.Forms;

namespace SyriFen.Controls
{
    public class ClickThroughToolStrip : System.Windows.Forms.ToolStrip
    {
        private const uint WM_MOUSEACTIVATE = 0x21;
        private const uint MA_ACTIVATE = 1;
        private const uint MA_ACTIVATEANDEAT = 2;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // The base handler runs first, and only its activate-and-discard answer is rewritten
            // to plain activate.
            if (m.Msg == WM_MOUSEACTIVATE && m.Result.ToInt64() == (Int64)MA_ACTIVATEANDEAT)
            {
                m.Result = new IntPtr(MA_ACTIVATE);
            }
        }

    }
}
