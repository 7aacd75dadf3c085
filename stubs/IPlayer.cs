// Stand-in for the recording player's event arguments (namespace IPlayer): the recording server cannot be had here.
using System;
using System.Drawing;

namespace IPlayer
{
    public class EventArgsPaint : EventArgs
    {
        public Graphics Graphics { get; private set; }
        public EventArgsPaint(Graphics g) { Graphics = g; }
    }
}
