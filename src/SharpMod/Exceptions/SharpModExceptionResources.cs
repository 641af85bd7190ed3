/*
 * Gives typed, culture-aware access to the error message strings of an embedded resource set. The
 * ResourceManager property builds one manager on first use and caches it. Each message property
 * asks that manager for the string whose key matches the property's name, in the culture held by
 * Culture.
 */
#pragma warning disable 1591
namespace SharpMod.Exceptions {
    /// <summary>
    /// Marked as generated by the strongly typed resource builder and as non-user code, so the
    /// debugger steps over it by default.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SharpModExceptionResources {
        
        /// <summary>
        /// Null until ResourceManager is first read; shared by all message properties.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// When null, GetString uses the current UI culture of the calling thread.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Internal constructor; all members are static, so no instance is needed.
        /// </summary>
        internal SharpModExceptionResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // No lock guards this check, so concurrent first reads may each create a manager,
                // and the last assignment is the one kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource name in this assembly, or
                    // lookups throw MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SharpMod.Exceptions.SharpModExceptionResources", typeof(SharpModExceptionResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Setting this changes the culture for every later lookup through these properties, on
            // all threads.
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ERROR_ALLOC_STRUCT {
            get {
                // Returns null if the key is absent from every culture searched, including the
                // neutral one.
                return ResourceManager.GetString("ERROR_ALLOC_STRUCT", resourceCulture);
            }
        }
        
        internal static string ERROR_DEVICE_NUMBER_OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("ERROR_DEVICE_NUMBER_OUT_OF_RANGE", resourceCulture);
            }
        }
        
        internal static string ERROR_DRIVER {
            get {
                return ResourceManager.GetString("ERROR_DRIVER", resourceCulture);
            }
        }
        
        internal static string ERROR_LOADING_HEADER {
            get {
                return ResourceManager.GetString("ERROR_LOADING_HEADER", resourceCulture);
            }
        }
        
        internal static string ERROR_LOADING_PATTERN {
            get {
                return ResourceManager.GetString("ERROR_LOADING_PATTERN", resourceCulture);
            }
        }
        
        internal static string ERROR_LOADING_SAMPLEINFO {
            get {
                return ResourceManager.GetString("ERROR_LOADING_SAMPLEINFO", resourceCulture);
            }
        }
        
        internal static string ERROR_LOADING_TRACK {
            get {
                return ResourceManager.GetString("ERROR_LOADING_TRACK", resourceCulture);
            }
        }
        
        internal static string ERROR_NOT_A_MODULE {
            get {
                return ResourceManager.GetString("ERROR_NOT_A_MODULE", resourceCulture);
            }
        }
        
        internal static string ERROR_OPENING_FILE {
            get {
                return ResourceManager.GetString("ERROR_OPENING_FILE", resourceCulture);
            }
        }
        
        internal static string ERROR_OUT_OF_HANDLES {
            get {
                return ResourceManager.GetString("ERROR_OUT_OF_HANDLES", resourceCulture);
            }
        }
        
        internal static string ERROR_OUTPUT_FILE {
            get {
                return ResourceManager.GetString("ERROR_OUTPUT_FILE", resourceCulture);
            }
        }
        
        internal static string ERROR_SAMPLE_TOO_BIG {
            get {
                return ResourceManager.GetString("ERROR_SAMPLE_TOO_BIG", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with the properties above, the key string must match the resource entry name exactly.
        /// </summary>
        internal static string ERROR_UNSUPPORTED_SOUND_DEVICE {
            get {
                return ResourceManager.GetString("ERROR_UNSUPPORTED_SOUND_DEVICE", resourceCulture);
            }
        }
    }
}
