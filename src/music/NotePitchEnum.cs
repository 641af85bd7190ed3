/*
 * Declares NotePitchEnum as an enumeration that has no members.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.music
{
    public enum NotePitchEnum
    {
    }
}
