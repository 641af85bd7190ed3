/*
 * Reads collision data from a ROM image into a TileManager, which must be supplied through
 * setTileManager first. It gives one collision byte to each of the 384 tiles in each of 32
 * tilesets. It then rebuilds the manager's collision table from 256 four-byte entries.
 */
using Ralrator.ProjectFiles;
using Ralrator.tile;

namespace Ralrator.som
{
    class SOMCollisionLoader
    {
        private const int COLLISION_DEFINITIONS_START = 0xb0600;
        private TileManager tManager = null;

        public void setTileManager(TileManager t)
        {
            this.tManager = t;
        }

        public void LoadCollision(RomContainedFile rom)
        {
            // Definitions are read back to back starting with tileset 0: 32 × 384 = 12288 bytes.
            rom.Seek(COLLISION_DEFINITIONS_START);
            for (int i = 0; i < 32; i++)
            {
                Tileset16 ts16 = tManager.getTileset16(i);
                for (int j = 0; j < 384; j++)
                {
                    byte defByte = rom.ReadByte();
                    SomCollisionType t = new SomCollisionType(defByte);
                    Tile16 fullTile = ts16.getTile(j);
                    fullTile.setCollision(t);
                }
            }
            // Cleared first so that a repeated load replaces the table instead of appending to it.
            tManager.collisionTableEntries.Clear();
            // The 256 entries of four bytes span 1024 bytes, so they end exactly at
            // COLLISION_DEFINITIONS_START.
            rom.Seek(0xb0200);
            for (int j = 0; j < 256; j++)
            {

                CollisionTableEntry ct = new CollisionTableEntry();
                ct.b1 = rom.ReadByte();
                ct.b2 = rom.ReadByte();
                ct.b3 = rom.ReadByte();
                ct.b4 = rom.ReadByte();
                tManager.collisionTableEntries.Add(ct);
            }
        }
    }
}
