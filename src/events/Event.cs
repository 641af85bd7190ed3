/*
 * Holds an event's type and argument list, formats its description, and converts it to and from a
 * binary form. Serialize writes the type's integer codes and then each argument with a one-byte
 * tag. DeSerialize reads the same layout, maps the codes back to a known type through
 * EventEditorControl, and rebuilds the arguments.
 */
using System;
using System.IO;

namespace Ralrator.events
{
    public class Event
    {
        private EventType type;
        private Object[] args;
        /// <summary>
        /// Set by each getDescription call.
        /// </summary>
        private string desc;//cached description

        public Event(EventType type, Object[] args)
        {
            this.type = type;
            this.args = args;
        }

        public EventType getType()
        {
            return type;
        }
        public void setType(EventType newType)
        {
            type = newType;
        }
        public Object[] getArgs()
        {
            return args;
        }
        public void setArgs(Object[] newArgs)
        {
            args = newArgs;
        }

        public String getDescription()
        {
            // The type's description is a format string whose {n} items take args[n]; an index
            // past the end of args throws FormatException.
            desc = string.Format(type.getDescription(), args);

            return desc;
        }

        /// <summary>
        /// The new array holds the same argument objects and the same EventType, so only the array
        /// itself is separate.
        /// </summary>
        public Event copy(){
            Object[] argscopy = new Object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                argscopy[i] = args[i];
            }
            return new Event(type, argscopy);
        }

        public byte[] Serialize()
        {
            int[] typeBytes = type.getType();

            MemoryStream outStream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(outStream);
            // Layout: int32 code count, the codes, int32 argument count, then for each argument a
            // tag byte and its value. With codes {5} and args {"a"}: 01000000 05000000 01000000 01
            // 01 61, 15 bytes, with integers little-endian and strings length-prefixed.
            bw.Write(typeBytes.Length);
            for (int i = 0; i < typeBytes.Length; i++)
            {
                bw.Write(typeBytes[i]);
            }

            bw.Write(args.Length);
            foreach (Object arg in args) {
                if (arg is string)
                {
                    bw.Write((byte)1); // string
                    bw.Write((string)arg);
                }
                else if (arg is int)
                {
                    bw.Write((byte)2); // int
                    bw.Write((int)arg);
                }
                else if (arg is byte)
                {
                    bw.Write((byte)3); // byte
                    bw.Write((byte)arg);
                }
                else
                {
                    bw.Write((byte)0); // none: DeSerialize reads it back as null
                }
            }

            // Flush pushes any buffered bytes into the stream before ToArray copies them.
            bw.Flush();
            return outStream.ToArray();
        }

        public static Event DeSerialize(byte[] data)
        {
            Stream inStream = new MemoryStream(data);
            BinaryReader br = new BinaryReader(inStream);

            // Reads in exactly the order Serialize writes; shorter data throws
            // EndOfStreamException.
            int length = br.ReadInt32();
            int[] types = new int[length];
            for (int i = 0; i < length; i++)
            {
                types[i] = br.ReadInt32();
            }

            // A code no type has was an unknown byte, as the loader made it.
            EventType t = EventEditorControl.getEventByType(types) ?? new EventType(types, 0, "UNKNOWN " + types[0].ToString("X"),
                new EventFontSettings(System.Drawing.FontStyle.Regular, System.Drawing.Color.Red, false, false));

            int numArgs = br.ReadInt32();
            Object[] args = new Object[numArgs];
            for (int i = 0; i < numArgs; i++)
            {
                byte argType = br.ReadByte();
                switch (argType)
                {
                    case 1:
                        {
                            args[i] = br.ReadString();
                            break;
                        }
                    case 2:
                        {
                            args[i] = br.ReadInt32();
                            break;
                        }
                    case 3:
                        {
                            args[i] = br.ReadByte();
                            break;
                        }
                    // Tag 0 reads nothing further and leaves the slot null, so such an argument
                    // comes back as null.
                    default:
                        break;
                }
            }

            return new Event(t, args);
        }
    }
}
