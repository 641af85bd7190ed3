/*
 * Maps a raw one-byte collision code from map data to a CollisionTypeEnum value. The constructor
 * does the whole translation once through a switch and keeps both the original byte and the
 * result. Callers can read the enum for behaviour or the exact code for writing back.
 */
namespace Ralrator.tile
{
    public class SomCollisionType
    {
        /// <summary>
        /// The byte as given, kept even when the switch maps it to the default, so getSomType
        /// always returns the constructor's input.
        /// </summary>
        private byte data;
        /// <summary>
        /// Fixed at construction and has no setter, so a different code needs a new instance.
        /// </summary>
        private CollisionTypeEnum type;

        public SomCollisionType(byte data)
        {
            this.data = data;
            // Several codes can share one enum value, so the code cannot be recovered from the
            // type alone; e.g. 2, 4, 5 and 6 all give COLLISION_FULL.
            switch (data) {
                case 0:
                    type = CollisionTypeEnum.COLLISION_NONE;
                    break;
                case 2:
                case 4:
                case 5:
                case 6:
                    type = CollisionTypeEnum.COLLISION_FULL;
                    break;
                // Each of the five COLLISION_UNDERNEATH_STEP values comes from a single code: 29,
                // 24, 9, 34 and 37.
                case 29:
                    type = CollisionTypeEnum.COLLISION_UNDERNEATH_STEP1;
                    break;
                case 24:
                    type = CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2;
                    break;
                case 9:
                    type = CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_UPPER_LEDGE;
                    break;
                case 34:
                    type = CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_LOWER_LEFT_CORNER;
                    break;
                case 37:
                    type = CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_LOWER_RIGHT_CORNER;
                    break;
                case 10:
                    type = CollisionTypeEnum.DOOR;
                    break;
                case 13:
                    type = CollisionTypeEnum.BUTTON;
                    break;
                case 16:
                    type = CollisionTypeEnum.SIGN;
                    break;
                case 17:
                    type = CollisionTypeEnum.NEARBY_WARPER_1;
                    break;
                case 18:
                    type = CollisionTypeEnum.NEARBY_WARPER_2;
                    break;
                case 22:
                    type = CollisionTypeEnum.EXIT;
                    break;
                // Codes 25, 27 and 42 are separate cases with the same result, STAIRS_DOWN.
                case 25:
                    type = CollisionTypeEnum.STAIRS_DOWN;
                    break;
                case 27:
                    type = CollisionTypeEnum.STAIRS_DOWN;
                    break;
                case 42:
                    type = CollisionTypeEnum.STAIRS_DOWN;
                    break;
                case 30:
                    type = CollisionTypeEnum.COLLISION_LOWER_LEFT;
                    break;
                // Each corner type has one or two codes; 106 and 107 lie far from 31 and 32 but
                // map the same way.
                case 31:
                case 106:
                    type = CollisionTypeEnum.COLLISION_UPPER_RIGHT;
                    break;
                case 32:
                case 107:
                    type = CollisionTypeEnum.COLLISION_UPPER_LEFT;
                    break;
                case 33:
                    type = CollisionTypeEnum.COLLISION_LOWER_RIGHT;
                    break;
                case 40:
                case 43:
                    type = CollisionTypeEnum.STAIRS_RIGHT;
                    break;
                case 41:
                case 44:
                    type = CollisionTypeEnum.STAIRS_LEFT;
                    break;
                // The walkable force directions pair up codes: 46/50 up, 47/51 down, 48/62 left,
                // 49/58 right.
                case 46:
                case 50:
                    type = CollisionTypeEnum.FORCE_UP_WALKABLE;
                    break;
                case 47:
                case 51:
                    type = CollisionTypeEnum.FORCE_DOWN_WALKABLE;
                    break;
                case 48:
                case 62:
                    type = CollisionTypeEnum.FORCE_LEFT_WALKABLE;
                    break;
                case 49:
                case 58:
                    type = CollisionTypeEnum.FORCE_RIGHT_WALKABLE;
                    break;
                case 55:
                    type = CollisionTypeEnum.FORCE_DOWN_UNRUNNABLE;
                    break;
                case 56:
                    type = CollisionTypeEnum.FORCE_LEFT_UNRUNNABLE;
                    break;
                case 57:
                    type = CollisionTypeEnum.FORCE_RIGHT_UNRUNNABLE;
                    break;
                case 59:
                    type = CollisionTypeEnum.FORCE_RIGHT_UNWALKABLE;
                    break;
                // Code 60 is a third source of FORCE_DOWN_WALKABLE alongside 47 and 51.
                case 60:
                    type = CollisionTypeEnum.FORCE_DOWN_WALKABLE;
                    break;
                case 63:
                    type = CollisionTypeEnum.FORCE_LEFT_UNWALKABLE;
                    break;
                // 78 and 79 both give DESTROYABLE_NOT_WALL, while 86 alone gives DESTROYABLE_WALL.
                case 78:
                case 79:
                    type = CollisionTypeEnum.DESTROYABLE_NOT_WALL;
                    break;
                case 86:
                    type = CollisionTypeEnum.DESTROYABLE_WALL;
                    break;
                case 100:
                    type = CollisionTypeEnum.DESTROYABLE_WITH_AXE;
                    break;
                // Codes 102 to 104 count down the wall variants, 3LEFT, 2LEFT, 1LEFT, in rising
                // code order.
                case 102:
                    type = CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_3LEFT;
                    break;
                case 103:
                    type = CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_2LEFT;
                    break;
                case 104:
                    type = CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_1LEFT;
                    break;
                case 109:
                    type = CollisionTypeEnum.WHIP_POST;
                    break;
                // Any code not listed, such as 1 or 3, becomes COLLISION_NONE like 0; compare
                // getSomType to tell them apart.
                default:
                    type = CollisionTypeEnum.COLLISION_NONE;
                    break;
            }
        }

        public CollisionTypeEnum getTypeEnum()
        {
            return type;
        }

        public byte getSomType()
        {
            return data;
        }
    }
}
