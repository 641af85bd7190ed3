/*
 * Holds one door's destination map, target coordinates, collision flag and transition type.
 */
namespace Ralrator.fullmap {
    public class Door {
        public ushort targetMap;
        public byte targetX;
        public byte targetY;
        public bool ignoreCollision;
        public byte transitionType;
        public Door() {

        }
    }
}
