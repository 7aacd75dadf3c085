/*
 * Defines an empty user control whose only setup is font-based auto scaling, plus a component
 * container that Dispose releases when called with disposing set to true.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ForestFirePreventionGeography
{
    public class AlarmControl : UserControl
    {
        private IContainer components = null;

        public AlarmControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
