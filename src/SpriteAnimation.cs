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

            public AnimationFrame()
            {
                return;
            }
        }

        public ArrayList frames = new ArrayList();  // stores the AnimationFrames

        public SpriteAnimation LoadAnim(int _offset)
        {
            SpriteAnimation tempanim = new SpriteAnimation();

            // the first 2 bytes are the ptr to the frame pointer table
            Form1.currentRom.Seek(_offset);
            UInt16 FPTptr = Form1.currentRom.ReadUInt16();

            Form1.currentRom.Seek(1114112 + FPTptr + 512);
            byte test = Form1.currentRom.ReadByte();

            ArrayList FramePointers;  // stores the frame pointers for each frame
            ArrayList ControlBytes;

            FramePointers = new ArrayList();
            ControlBytes = new ArrayList();

            byte temp = new byte();

            // go thru until we hit 0x80, which signals the end of the list
            while (true)
            {
                // read the next byte, this is the control byte
                temp = Form1.currentRom.ReadByte();

                // if its an 0xFE, it's a special code and we need to read the next byte instead
                if (temp == 0xFE)
                {
                    temp = Form1.currentRom.ReadByte();
                }
                // else if its a 0x80 next its a common special code, which labels the end of the list as well
                else if (temp >= 0x80)
                {
                    break;
                }

                // read the frame number
                byte framenumber = Form1.currentRom.ReadByte();

                // calculate the location of the frame pointer this points to
                int framepointer = framenumber * 2 + 8768 + 1114624;

                // store that in the arraylists
                FramePointers.Add(framepointer);
                ControlBytes.Add(temp);
            }

            // now that we've gathered the frame pointers and control bytes, let's load all the frames for this animation
            for (int i = 0; i < FramePointers.Count; i++)
            {
                // load this frame's pointer and control byte
                int thisframe = (int)(FramePointers[i]);
                byte thiscontrol = (byte)(ControlBytes[i]);
                
                // seek to the frame
                Form1.currentRom.Seek(thisframe);

                // read the first 2 bytes to receive the "graphic pointer"
                UInt16 gfxptr = Form1.currentRom.ReadUInt16();

                // reverse the ordering of the bytes because its big endian (i'm pretty sure anyway)
                gfxptr = (UInt16)((gfxptr >> 8) + ((gfxptr & 0xFF) << 8));

                // create a new frame object
                AnimationFrame tframe = new AnimationFrame();

                // load the gfx ptr and control byte we got before into the object
                tframe.framenum = (int)gfxptr;
                tframe.controlbyte = thiscontrol;

                // add this frame to the animation array
                tempanim.frames.Add(tframe);
            }

            return tempanim;
        }

    }
}
