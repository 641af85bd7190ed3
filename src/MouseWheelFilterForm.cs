/*
 * Catches mouse-wheel messages before they are dispatched and passes them to the form's first
 * control when that control is a MouseWheelControl. The control gets a wheel direction and the
 * cursor position in screen coordinates. Its return value decides whether the message is stopped.
 * Other messages are always let through.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Ralrator
{
    public class MouseWheelFilterForm : Form, IMessageFilter {
        public bool PreFilterMessage(ref Message m) {
            Control.ControlCollection ctrls = getControls();

            try {
                // 0x020A: WM_MOUSEWHEEL
                if(m.Msg == 0x020A) {
                    LoggingServer.logDebug("Processing mousewheel message", "mousewheel");
                    bool result = false;

                    if(ctrls.Count > 0) {
                        Control c = ctrls[0];
                        if(c is MouseWheelControl) {
                            // Mono gives LParam relative to the window under the mouse, Windows on screen.
                            Point mouse = Control.MousePosition;
                            LoggingServer.logDebug("Mousewheel at point " + mouse.ToString(), "mousewheel");

                            // The high word of WParam holds the signed wheel delta, so the int's
                            // sign follows it: a delta of 120 gives 0x00780000 (UP), and -120
                            // gives 0xFF88xxxx, which is negative (DOWN); a delta of zero counts
                            // as DOWN.
                            MouseWheelDir wheelDir = ((int)m.WParam.ToInt64() > 0 ? MouseWheelDir.UP : MouseWheelDir.DOWN);

                            result = ((MouseWheelControl)c).MouseWheel(wheelDir, mouse);
                        }
                    }

                    return result;
                }
            }
            catch(Exception e) {
                LoggingServer.logDebug(e.ToString(), "mousewheel");
                // A failure while handling the wheel is logged and the message is still consumed.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Virtual so a subclass can choose which collection supplies the wheel target.
        /// </summary>
        public virtual Control.ControlCollection getControls() {
            return Controls;
        }
    }
}
