#pragma warning disable 1591
namespace FMOD 
{
    public class REVERB_FLAGS
    {
        public const uint DECAYTIMESCALE	    = 0x00000001;	/* This affects the time it takes for the sound level to decay. Assigns property 'decayTime' to FMOD_REVERB_PROPERTIES. */
        public const uint REFLECTIONSSCALE      = 0x00000002;   /* This affects the reflected level coming from the reverberated signal. Affects property 'reflections' in FMOD_REVERB_PROPERTIES. */
	    public const uint REFLECTIONSDELAYSCALE = 0x00000004;   /* This affects the time between the original signal and the reverberation. Affects property 'reflectionsDelay' in FMOD_REVERB_PROPERTIES. */
	    public const uint REVERBSCALE		    = 0x00000008;   /* This affects the volume of the late reverberation in comparison to the reflections (relation between FMOD_REVERB_PROPERTIES::reverb and dsp->setRT60()). */
        public const uint REVERBDELAYSCALE      = 0x00000010;   /* This affects the gap between the reflections and the late reverberation (relation between FMOD_REVERB_PROPERTIES::reverbDelay and dsp->setRT60()). */
        public const uint DECAYHFLIMIT		    = 0x00000020;   /* This limits the high frequency decay time according to the environment. For example, constrains the high frequency of the decay of a sound reverberating outside, where the sound is lost quickly in the distance. Affects property 'decayHFRatio' in FMOD_REVERB_PROPERTIES. */
	    public const uint ECHOTIMESCALE		    = 0x00000040;   /* This affects the time between successive echoes. Affects property 'echoTime' in FMOD_REVERB_PROPERTIES. */
	    public const uint MODULATIONTIMESCALE   = 0x00000080;   /* This affects the amount of modulation. Affects property 'modulationTime' in FMOD_REVERB_PROPERTIES. */

	    public const uint DEFAULT			    = (DECAYTIMESCALE | REFLECTIONSSCALE | REFLECTIONSDELAYSCALE | REVERBSCALE | REVERBDELAYSCALE | DECAYHFLIMIT);
    }
}
