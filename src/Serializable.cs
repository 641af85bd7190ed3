/*
 * Defines the base for types that turn themselves into bytes. Subclasses implement Serialize, and
 * the private helper looks up a static method named DeSerialize on T by reflection, calls it with
 * the byte array and casts the result to T.
 */
using System;
using System.Reflection;

namespace Ralrator
{
    /// <summary>
    /// Base class for anything that can serialize and deserialize itself. This is what is used to write editor-specific
    /// data into the ROM. Everything that can serialized extends this class. It is probably easier to add this
    /// functionality to anything that can serialize rather than create new files simply to indicate the file type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class Serializable<T>
    {

        public abstract byte[] Serialize();

        private static T DeSerialize(byte[] data)
        {

            Type type = typeof(T);
            MethodInfo method = type.GetMethod("DeSerialize", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (T) method.Invoke(null, new object[] { data});
        }
    }


}
