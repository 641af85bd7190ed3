using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class SomEditVScroll : UserControl
    {
        public void setScrollable(SomeditVScrollable s)
        {
            // TODO [tiles]
        }

        public void setTotalHeight(int h)
        {
            // TODO [tiles]
        }

        public void setViewableHeight(int h)
        {
            // TODO [tiles]
        }

        public void setScrollAmount(int amount)
        {
            // TODO [tiles]
        }

        public void setValue(int v)
        {
            // TODO [tiles]
        }

        public void setGranularity(int g)
        {
            // TODO [tiles]
        }

        public void setHorizontal(bool horizontal)
        {
            // TODO [tiles]
        }

        public void StepUp()
        {
            // TODO [tiles]
        }

        public void StepDown()
        {
            // TODO [tiles]
        }

        public void StepUp(int steps)
        {
            // TODO [tiles]
        }

        public void StepDown(int steps)
        {
            // TODO [tiles]
        }

    }
}
