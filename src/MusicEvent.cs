/*
 * Holds one music event (an opcode byte, optional argument bytes, and its drawing position and
 * width) and converts it to and from its stored form. Serialize writes the type, the argument
 * count and the arguments, and DeSerialize reads those three parts back in the same order and sets
 * width from the type.
 */
using System.IO;
using System;

namespace Ralrator
{
    public class MusicEvent
    {
        public byte type;
        public byte[] args;
        public int xdraw;
        public int width;

        public virtual MusicEvent copy()
        {
            MusicEvent c = (MusicEvent)MemberwiseClone();
            if (args != null)
            {
                // MemberwiseClone shares the args array, so it is cloned separately to keep edits
                // to the copy off the original.
                c.args = (byte[])args.Clone();
            }
            return c;
        }

        public bool EqualTo(MusicEvent o)
        {
            if (type != o.type || (args == null) != (o.args == null))
            {
                return false;
            }
            return args == null || System.Linq.Enumerable.SequenceEqual(args, o.args);
        }

        /// <summary>
        /// The type, the number of arguments and the arguments.
        /// </summary>
        public byte[] Serialize()
        {
            int n = args == null ? 0 : args.Length;
            byte[] b = new byte[2 + n];
            b[0] = type;
            b[1] = (byte)n;
            if (n > 0)
            {
                Array.Copy(args, 0, b, 2, n);
            }
            return b;
        }

        public static MusicEvent DeSerialize(Stream s)
        {
            MusicEvent e = new MusicEvent();
            e.type = (byte)s.ReadByte();
            // A count of 0, or -1 at the end of the stream, leaves args null, so an event saved
            // with an empty args array comes back with none.
            int n = s.ReadByte();
            if (n > 0)
            {
                e.args = new byte[n];
                s.Read(e.args, 0, n);
            }
            e.width = GlobalOffsetsAndStuff.GetEventWidth(e.type);
            return e;
        }
    }
}
