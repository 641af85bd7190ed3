/*
 * Receives SomEditVScroll value changes, vertical or horizontal, with the bar and its new value.
 */
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public interface SomeditVScrollable
    {
        void vScrollChanged(SomEditVScroll s, int v);
        void hScrollChanged(SomEditVScroll s, int v);
    }
}
