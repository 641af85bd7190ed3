/*
 * Stand-in for the SharpMod module player, which no package registry serves. It renders nothing:
 * while not playing it gives no bytes, and when playing it fills the buffer with silence.
 */
namespace SharpMod
{
    public class ModulePlayer
    {
        public bool IsPlaying { get; set; }

        public int GetBytes(byte[] buffer, int count)
        {
            if (!IsPlaying)
                return 0;
            System.Array.Clear(buffer, 0, count);
            return count;
        }
    }
}
