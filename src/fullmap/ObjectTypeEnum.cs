/*
 * Provides two fixed object types, NPC and Monster, each with a display name; the private
 * constructor allows no others.
 */
using System;

namespace Ralrator.fullmap
{
    public class ObjectTypeEnum
    {
        public string typeName;

        public static ObjectTypeEnum NPC = new ObjectTypeEnum("NPC");
        public static ObjectTypeEnum MONSTER = new ObjectTypeEnum("Monster");

        private ObjectTypeEnum(string typeName)
        {
            this.typeName = typeName;
        }
    }
}
