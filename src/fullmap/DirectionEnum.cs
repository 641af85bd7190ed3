/*
 * Four fixed directions with values 0 to 3, in the order up, right, down, left. getByValue maps a
 * byte to one of them using only its low two bits, so 6 gives 2, Down.
 */
using System;

namespace Ralrator.fullmap
{
    public class DirectionEnum
    {
        public int value;
        public string description;

        public static DirectionEnum UP = new DirectionEnum(0, "Up");
        public static DirectionEnum RIGHT = new DirectionEnum(1, "Right");
        public static DirectionEnum DOWN = new DirectionEnum(2, "Down");
        public static DirectionEnum LEFT = new DirectionEnum(3, "Left");

        public static DirectionEnum[] values = { UP, RIGHT, DOWN, LEFT };

        private DirectionEnum(int value, string description)
        {
            this.value = value;
            this.description = description;
        }

        public static DirectionEnum getByValue(byte v)
        {
            return values[v & 3];
        }
    }
}
