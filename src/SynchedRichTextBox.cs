/*
 * Keeps the vertical scroll position of a rich text box mirrored onto a list of linked boxes.
 * Linked boxes are registered with addSynch, which also hooks the key-down handler that pushes
 * this box's position to the others. Scroll messages arriving in WndProc read the full 32-bit
 * position through GetScrollInfo. They then send each linked box whose position differs a
 * WM_VSCROLL thumb-position message carrying it. A static flag shared by every instance stops a
 * box that receives such a message from forwarding it again while the first box is still
 * propagating.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System;
using System.Collections.Generic;

namespace Ralrator
{
    public class SynchedRichTextBox : RichTextBox
    {

        /// <summary>
        /// Event data holding one scroll position, which can also be changed after construction.
        /// </summary>
        public class MyScrollEventArgs : EventArgs
        {
            private int m_Position;
            public MyScrollEventArgs(int position)
            {
                m_Position = position;
            }
            public int Position
            {
                get
                {
                    return m_Position;
                }
                set
                {
                    m_Position = value;
                }
            }
        }

        /// <summary>
        /// Mask bits for ScrollInfo.fMask that tell GetScrollInfo which fields to fill; All
        /// combines every bit except DisableNoScroll.
        /// </summary>
        [Flags]
        public enum ScrollBarInfo : uint
        {
            Range = 0x1,
            Page = 0x2,
            Pos = 0x4,
            DisableNoScroll = 0x8,
            TrackPos = 0x10,
            All = Range | Page | Pos | TrackPos
        }
        /// <summary>
        /// Fields follow the order of the Win32 SCROLLINFO structure passed to GetScrollInfo, and
        /// cbSize must hold the struct size before each call.
        /// </summary>
        public struct ScrollInfo
        {
            public uint cbSize;
            public uint fMask;
            public int nMin;
            public int nMax;
            public uint nPage;
            public int nPos;
            public int nTrackPos;
        };
        //0x04 is Thumb Position.0x05 is Thumb Track
        public enum ScrollBarCommands : uint
        {
            ThumbPosition = 0x04,
            ThumbTrack = 0x05
        }
        public enum ScrollBarType : uint
        {
            SbHorz = 0,
            SbVert = 1,
            SbCtl = 2,
            SbBoth = 3
        }
        //0x0115 is WM_VSCROLL
        public enum Message : uint
        {
            WmVScroll = 0x0115
        }
        /// <summary>
        /// Backing delegate for MyVScroll; the add and remove accessors only combine handlers into
        /// it or take them out.
        /// </summary>
        private EventHandler<MyScrollEventArgs> myVScrollHandlers;
        public event EventHandler<MyScrollEventArgs> MyVScroll
        {
            add
            {
                myVScrollHandlers += value;
            }
            remove
            {
                myVScrollHandlers -= value;
            }
        }

        [DllImport("User32.dll")]
        public static extern Int32 GetScrollInfo(IntPtr hWnd, int fnBar, ref ScrollInfo lpsi);
        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Boxes that follow this box's position; the link is one-way, so two boxes mirror each
        /// other only if each is added to the other.
        /// </summary>
        private List<SynchedRichTextBox> synchs = new List<SynchedRichTextBox>();

        /// <summary>
        /// Registers a box to follow this one and hooks the VScroll and KeyDown handlers on this
        /// box.
        /// </summary>
        public void addSynch(SynchedRichTextBox synch)
        {
            this.synchs.Add(synch);
            this.VScroll += SynchedRichTextBox_VScroll;
            this.KeyDown += SynchedRichTextBox_KeyDown;
        }

        private void SynchedRichTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            syncOthers();
        }

        private void SynchedRichTextBox_VScroll(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Static, so one flag is shared by all instances: it is set while a box sends scroll
        /// messages, so the receiving boxes' WndProc does not propagate in turn.
        /// </summary>
        private static bool scrollPosSet = false;

        /// <summary>
        /// Copies this box's current vertical position to each linked box whose position differs,
        /// using the same thumb-position message that WndProc builds.
        /// </summary>
        private void syncOthers()
        {
            ScrollInfo lInfo = new ScrollInfo();
            lInfo.cbSize = (uint)Marshal.SizeOf(typeof(ScrollInfo));
            lInfo.fMask = (uint)ScrollBarInfo.Pos;

            int result = GetScrollInfo(this.Handle, (int)ScrollBarType.SbVert, ref lInfo);

            // Moves the position into the high word, where WM_VSCROLL carries the thumb position;
            // for example, position 37 becomes 0x250000.
            result = lInfo.nPos << 16;

            foreach (SynchedRichTextBox s in synchs)
            {
                ScrollInfo lInfo0 = new ScrollInfo();
                lInfo0.cbSize = (uint)Marshal.SizeOf(typeof(ScrollInfo));
                lInfo0.fMask = (uint)ScrollBarInfo.Pos;

                int result0 = GetScrollInfo(s.Handle, (int)ScrollBarType.SbVert, ref lInfo0);

                result0 = lInfo0.nPos << 16;
                // Comparing the shifted values stands in for comparing positions while they fit in
                // 16 bits; boxes already at the same position get no message.
                if (result != result0)
                {
                    // Low word 4 is the thumb-position command, so position 37 gives 0x250004.
                    uint scrollcommand = (uint)((int)ScrollBarCommands.ThumbPosition | result);
                    //Move the souroundings to the same pos of the main text block.
                    if (!scrollPosSet)
                    {
                        SendMessage(s.Handle, (uint)Message.WmVScroll, new IntPtr(scrollcommand), new IntPtr(0));
                    }
                }
            }
        }

        /// <summary>
        /// Intercepts WM_VSCROLL before the base handling, reads this box's new position and pushes
        /// it to every linked box.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == (int)Message.WmVScroll) //0x0115 is WM_VSCROLL
            {
                int scrollPos = 0;
                //Scroll Position fits only in a 16 bit number.So use GetScrollInfo to get a 32 bit Track Position
                ScrollInfo lInfo = new ScrollInfo() { cbSize = (uint)Marshal.SizeOf(typeof(ScrollInfo)) };

                // The low byte of wParam holds the scroll command; during a drag (ThumbTrack) the
                // live position is nTrackPos, otherwise it is nPos.
                if ((m.WParam.ToInt32() & 0xFF) == (int)ScrollBarCommands.ThumbTrack)
                {
                    lInfo.fMask = (uint)ScrollBarInfo.TrackPos;
                    GetScrollInfo(this.Handle, (int)ScrollBarType.SbVert, ref lInfo);
                    scrollPos = lInfo.nTrackPos;
                }
                else
                {
                    lInfo.fMask = (uint)ScrollBarInfo.Pos;
                    GetScrollInfo(this.Handle, (int)ScrollBarType.SbVert, ref lInfo);
                    scrollPos = lInfo.nPos;
                }

                if (!scrollPosSet)
                {
                    // Set before sending, because SendMessage delivers synchronously and the
                    // linked boxes' WndProc must see the flag and skip their own propagation; it
                    // is cleared afterwards for the next scroll.
                    scrollPosSet = true;
                    foreach (SynchedRichTextBox s in synchs)
                    {
                        //Get Scroll Position of destination RichtextBox
                        ScrollInfo lInfo1 = new ScrollInfo();
                        lInfo1.cbSize = (uint)Marshal.SizeOf(typeof(ScrollInfo));
                        lInfo1.fMask = (uint)ScrollBarInfo.Pos;
                        GetScrollInfo(s.Handle, (int)ScrollBarType.SbVert, ref lInfo1);
                        int ScrollPos1 = lInfo1.nPos;
                        //Raised only if Scroll position isn't same.Else it would end up in infinite loop
                        if (scrollPos != ScrollPos1)
                        {
                            //Update destination Scroll position.
                            uint scrollcommand = (uint)ScrollBarCommands.ThumbPosition | (uint)(scrollPos << 16);
                            SendMessage(s.Handle, (uint)Message.WmVScroll, new IntPtr(scrollcommand), new IntPtr(0));
                        }
                    }
                    scrollPosSet = false;
                }
            }

            // Runs for every message, WM_VSCROLL included, so this box itself still scrolls.
            base.WndProc(ref m);
        }

    }
}
