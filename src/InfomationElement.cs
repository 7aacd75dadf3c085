/*
 * Empty class with only a no-argument constructor and no state.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace ForestFirePreventionGeography
{
    class InfomationElement
    {
        public InfomationElement()
        {
        }
    }
}
