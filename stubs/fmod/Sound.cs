/*
 * Stand-in for the FMOD sound handle class; SNESSample declares a field of this type and never
 * uses it.
 */
namespace FMOD
{
    public class Sound
    {
    }
}
