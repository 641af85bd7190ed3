/*
 * An empty user control that declares no members of its own.
 */
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class CharacterEditor : UserControl
    {
    }
}
