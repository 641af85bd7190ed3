/*
 * Provides five shared instances for the transparency options. They carry no data and are told
 * apart only by reference, which is how the display settings file maps them to byte codes 0 to 4.
 */
namespace Ralrator.fullmap
{
    public class TransparencySettingsEnum
    {

        public static TransparencySettingsEnum NONE = new TransparencySettingsEnum();
        public static TransparencySettingsEnum LAYER1 = new TransparencySettingsEnum();
        public static TransparencySettingsEnum LAYER2 = new TransparencySettingsEnum();
        public static TransparencySettingsEnum SPRITES_OVER_LAYER1 = new TransparencySettingsEnum();
        public static TransparencySettingsEnum SPRITES_OVER_LAYER2 = new TransparencySettingsEnum();
    }
}
