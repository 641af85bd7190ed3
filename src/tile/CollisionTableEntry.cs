/*
 * Holds one collision table entry as four bytes, b1 through b4.
 */
using System;

namespace Ralrator.tile
{
    public class CollisionTableEntry
    {
        public byte b1;
        public byte b2;
        public byte b3;
        public byte b4;
    }
}
