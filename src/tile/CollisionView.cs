using System;
using System.Windows.Forms;

namespace Ralrator.tile
{
    public class CollisionView : UserControl
    {
        public void ShowCollision(int n)
        {
            // TODO [doors]
        }

    }
}
