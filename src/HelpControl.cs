using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class HelpControl : UserControl
    {
        public void setFile(string name)
        {
            // TODO [misc]
        }

    }
}
