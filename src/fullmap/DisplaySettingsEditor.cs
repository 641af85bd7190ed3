using Ralrator.ProjectFiles;
using System.Collections.Generic;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator.fullmap
{
    public class DisplaySettingsEditor : UserControl
    {
        public DisplaySettings[] displaySettings = new DisplaySettings[64];

        // The transparency codes of the ROM records and of DisplaySettingsContainedFile.
        private static TransparencySettingsEnum[] transparencies = { TransparencySettingsEnum.NONE, TransparencySettingsEnum.LAYER1,
            TransparencySettingsEnum.LAYER2, TransparencySettingsEnum.SPRITES_OVER_LAYER1, TransparencySettingsEnum.SPRITES_OVER_LAYER2 };

        public void loadDisplaySettings(ProjectFile p)
        {
            DisplaySettingsContainedFile f = p.getFileById<DisplaySettingsContainedFile>(typeof(DisplaySettingsContainedFile), 1);
            List<DisplaySettings> ds = f == null ? null : f.decodeSettings();
            RomContainedFile rom = p.getRom();
            rom.Seek(RegionSettings.getValue("displaySettings.start"));
            for (int i = 0; i < 64; i++)
            {
                if (ds != null)
                {
                    displaySettings[i] = ds[i];
                    ds[i].modified = true;
                    continue;
                }
                DisplaySettings s = new DisplaySettings();
                byte[] b = s.originalData = rom.ReadBytes(9);
                s.enableLayer1 = (b[0] & 1) != 0;
                s.enableLayer2 = (b[0] & 2) != 0;
                s.enableLayer3 = (b[0] & 4) != 0;
                s.enableLayer4 = (b[0] & 8) != 0;
                s.enableSprites = (b[0] & 16) != 0;
                s.mosaicLevel = b[1];
                s.mosaicLayer1 = (b[2] & 1) != 0;
                s.mosaicLayer2 = (b[2] & 2) != 0;
                s.mosaicLayer3 = (b[2] & 4) != 0;
                s.transparencySettings = transparencies[b[3] < transparencies.Length ? b[3] : 0];
                s.transparentOverSprites = b[4] != 0;
                s.transparencyMode = b[5];
                s.backgroundRed = b[6];
                s.backgroundGreen = b[7];
                s.backgroundBlue = b[8];
                displaySettings[i] = s;
            }
        }

        public void SaveSettingsToProject(ProjectFile p)
        {
            if (Array.Exists(displaySettings, s => s.modified))
            {
                p.addFile(new DisplaySettingsContainedFile(new List<DisplaySettings>(displaySettings)));
            }
        }

        public void SaveDisplaySettings(BinaryWriter w)
        {
            for (int i = 0; i < 64; i++)
            {
                DisplaySettings s = displaySettings[i];
                if (!s.modified)
                {
                    continue;
                }
                w.Seek(RegionSettings.getValue("displaySettings.start") + i * 9, SeekOrigin.Begin);
                w.Write((byte)((s.enableLayer1 ? 1 : 0) | (s.enableLayer2 ? 2 : 0) | (s.enableLayer3 ? 4 : 0) | (s.enableLayer4 ? 8 : 0) | (s.enableSprites ? 16 : 0)));
                w.Write(s.mosaicLevel);
                w.Write((byte)((s.mosaicLayer1 ? 1 : 0) | (s.mosaicLayer2 ? 2 : 0) | (s.mosaicLayer3 ? 4 : 0)));
                w.Write((byte)Array.IndexOf(transparencies, s.transparencySettings));
                w.Write(s.transparentOverSprites);
                w.Write(s.transparencyMode);
                w.Write(s.backgroundRed);
                w.Write(s.backgroundGreen);
                w.Write(s.backgroundBlue);
            }
        }

        public void showDisplaySettings(int n)
        {
            // TODO [doors]
        }

    }
}
