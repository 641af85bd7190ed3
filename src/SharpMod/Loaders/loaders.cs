/*
 * Declares plain field holders for the headers of the Fast Tracker II Extended Module format: the
 * song header, a pattern cell, the instrument header, per-instrument patch data, the sample header
 * and the pattern header. The classes have no behaviour. Constructors only allocate fixed-size
 * arrays, and every other field keeps its default zero or null until code in the same assembly
 * assigns it, since most fields are internal.
 */
namespace SharpMod.Loaders {
    /// <summary>
    /// Header of a Fast Tracker II Extended Module (.XM)
    /// </summary>
    public class XMHEADER {
        internal string id;
        internal string songname;
        internal string trackername;
        internal int version;
        internal int headersize;
        internal short songlength;
        internal int restart;
        internal short numchn;
        internal short numpat;
        internal short numins;
        internal short flags;
        internal int tempo;
        internal int bpm;
        /// <summary>
        /// Always 256 entries regardless of songlength; entries that are never assigned stay 0.
        /// </summary>
        internal short[] orders;
        /// <summary>
        /// Only orders is allocated; the string fields stay null until assigned.
        /// </summary>
        public XMHEADER() {
            orders = new short[256];
        }
    }

    /// <summary>
    /// Five shorts for a single pattern cell; a new instance has all five at zero.
    /// </summary>
    public class XMNOTE {
        internal short note, ins, vol, eff, dat;
        public XMNOTE() {
        }
    }
    internal class XMINSTHEADER { 	    /* Instrument header struct */
        internal int size;
        internal string name;
        internal short type;
        /// <summary>
        /// Counts the samples tied to this instrument; a new instance starts at zero.
        /// </summary>
        internal short numsmp;
        internal int ssize;

        public XMINSTHEADER() {
        }

    }

    internal class XMPATCHHEADER {
        internal short[] what;    /* Which sample number to use for
				   all the notes */

        internal short[] volenv;  	/* Volume envelope data */
        internal short[] panenv; 	/* Pan envelope data */

        internal short volpts;		/* How many points in Vol envelope(1) */
        internal short panpts;		/* How many points in Pan envelope(1) */

        internal short volsus;      /* Sustain point in vol env(1) */
        internal short volbeg;      /* Vol envelope loop beginning point(1) */
        internal short volend;      /* Vol envelope loop end point(1) */
        internal short pansus;		/* Sustain point in pan env(1) */
        internal short panbeg;		/* Pan envelope loop beginning point(1) */
        internal short panend;		/* Pan envelope loop end point(1) */
        internal short volflg;		/* Bit 0:On 1:Sustain 2:Loop (flags)(1) */
        internal short panflg;		/* Bit 0:On 1:Sustain 2:Loop (flags)(1) */
        internal short vibflg;		/* Vibrato flags for patch(1) */
        internal short vibsweep;		/* Vibrato sweep for patch(1) */
        internal short vibdepth;		/* Vibrato depth for patch(1) */
        internal short vibrate;		/* Vibrato rate for patch(1) */
        internal int volfade;		/* Volume fade out (1) */
        internal short[] reserved;		/* Reserved for future use... (11) */
        /// <summary>
        /// Every array gets a fixed size here, so what can be indexed 0 to 95, volenv and panenv 0
        /// to 47 and reserved 0 to 10 without null checks.
        /// </summary>
        public XMPATCHHEADER() {
            this.what = new short[96];
            this.volenv = new short[48];
            this.panenv = new short[48];
            this.reserved = new short[11];
        }
    }

    internal class XMWAVHEADER { 	    /* Member table for .XM samples: */
        internal int length; 	    /* Sample length */
        internal int loopstart;    	/* Sample loop start */
        internal int looplength;   	/* Sample loop length */
        internal short volume; 	    /* Volume */
        internal sbyte finetune;   	/* Finetune (-128..+127) */
        internal short type;	    /* 0=no loop
				       1=forward loop
				       2=bidirectional */
        internal short panning;    	/* Panning (0-255) */
        internal sbyte relnote;    	/* Relative note to play sample at */
        internal sbyte reserved;
        internal string samplename;	/* Sample's name */
        public XMWAVHEADER() {
        }
    }

    internal class XMPATHEADER { 	    /* Pattern header struct: */
        /// <summary>
        /// Starts at zero like every other field; the constructor assigns nothing.
        /// </summary>
        internal int size; 	
        internal short packing;    	/* Packing type(always 0) */
        internal short numrows; 	/* How many rows does this pattern
				   contain? */
        internal int packsize;    	/* How large the packed data is */
        public XMPATHEADER() {
        }
    }
}
