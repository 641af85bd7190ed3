/*
 * Holds the FMOD version number and the native library file name.
 */
#pragma warning disable 1591
namespace FMOD
{

    public class VERSION
    {
        /*
	      FMOD version number.
        */
        public const int number = 0x00040433;
        public const string dll = "fmodex.dll";
    }
}
