/*
 * Stand-in for the SharpMod module library, which no package registry serves. It holds only the
 * members that src/FmodModuleStreamPlayer.cs uses.
 */
namespace SharpMod
{
    public interface IRenderer
    {
        void Init();
        void PlayStart();
        void PlayStop();
        ModulePlayer Player { get; set; }
    }
}
