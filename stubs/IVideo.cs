// Stand-in for the camera library's event arguments (namespace IVideo): no camera can be had here.
using System;
using System.Drawing;

namespace IVideo
{
    public class VideoPaintEventArgs : EventArgs
    {
        public Graphics Graphics { get; private set; }
        public VideoPaintEventArgs(Graphics g) { Graphics = g; }
    }

    public class HorizonEventArgs : EventArgs
    {
        public short Horizon { get; private set; }
        public HorizonEventArgs(short horizon) { Horizon = horizon; }
    }

    public class VerticalEventArgs : EventArgs
    {
        public short Vertical { get; private set; }
        public VerticalEventArgs(short vertical) { Vertical = vertical; }
    }
}
