using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class EnemyStatsEditor : UserControl
    {
        private EventEditorControl eventEditor;

        public EnemyStatsEditor(EventEditorControl eventEditor)
        {
            this.eventEditor = eventEditor;
        }

        public void LoadEnemies()
        {
            // TODO [stats]
        }

    }
}
