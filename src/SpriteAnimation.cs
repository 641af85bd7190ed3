using System;
using System.Collections;

namespace Ralrator
{
    public class SpriteAnimation
    {
        // having a class to store the frames as
        // opposed to a struct in case i want to increase the 
        // amount of control i have here in the future
        public class AnimationFrame
        {
            public int framenum;
            public byte controlbyte;
        }

        public ArrayList frames = new ArrayList();  // stores the AnimationFrames

        public SpriteAnimation LoadAnim(int offset)
        {
            SpriteAnimation anim = new SpriteAnimation();

            // the first 2 bytes are the ptr to the animation's list of frames in the animation bank
            Form1.currentRom.Seek(offset);
            UInt16 frameListPtr = Form1.currentRom.ReadUInt16();

            Form1.currentRom.Seek(SpriteEditor.animationBank + frameListPtr);
            // the list's first byte is skipped
            Form1.currentRom.ReadByte();

            ArrayList framePointers;  // stores the frame pointers for each frame
            ArrayList controlBytes;

            framePointers = new ArrayList();
            controlBytes = new ArrayList();

            byte control;

            // go thru until we hit 0x80, which signals the end of the list
            while (true)
            {
                // read the next byte, this is the control byte
                control = Form1.currentRom.ReadByte();

                // if its an 0xFE, it's a special code and we need to read the next byte instead
                if (control == 0xFE)
                {
                    control = Form1.currentRom.ReadByte();
                }
                // else if its a 0x80 next its a common special code, which labels the end of the list as well
                else if (control >= 0x80)
                {
                    break;
                }

                // read the frame number
                byte framenumber = Form1.currentRom.ReadByte();

                // calculate the location of the frame pointer this points to
                int framepointer = framenumber * 2 + SpriteEditor.framePointerTable;

                // store that in the arraylists
                framePointers.Add(framepointer);
                controlBytes.Add(control);
            }

            // now that we've gathered the frame pointers and control bytes, let's load all the frames for this animation
            for (int i = 0; i < framePointers.Count; i++)
            {
                // load this frame's pointer and control byte
                int thisframe = (int)framePointers[i];
                byte thiscontrol = (byte)controlBytes[i];
                
                // seek to the frame
                Form1.currentRom.Seek(thisframe);

                // read the first 2 bytes to receive the "graphic pointer"
                UInt16 gfxptr = Form1.currentRom.ReadUInt16();

                // reverse the ordering of the bytes because its big endian (i'm pretty sure anyway)
                gfxptr = (UInt16)((gfxptr >> 8) + ((gfxptr & 0xFF) << 8));

                // create a new frame object
                AnimationFrame frame = new AnimationFrame();

                // load the gfx ptr and control byte we got before into the object
                frame.framenum = gfxptr;
                frame.controlbyte = thiscontrol;

                // add this frame to the animation array
                anim.frames.Add(frame);
            }

            return anim;
        }

    }
}
