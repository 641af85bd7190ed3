using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class UnfinishedSectionControl : UserControl
    {
    }
}
