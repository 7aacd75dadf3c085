/*
 * Empty user control that only runs its designer-generated initialization.
 */
using System.Windows.Forms;
using Player;
using Video;

namespace ForestFirePreventionGeography
{
    public partial class AlarmList : UserControl
    {
        public AlarmList()
        {
            InitializeComponent();
        }
    }
}
