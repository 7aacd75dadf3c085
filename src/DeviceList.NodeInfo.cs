/*
 * Holds the per-row state of the device tree: whether a row is an area header or a device child,
 * its area and device names, its on-screen rectangle, and its expand and visible flags. A new node
 * starts visible, with empty names and an empty rectangle.
 */
using System.Drawing;

namespace ForestFirePreventionGeography
{
    partial class DeviceList
    {
        private sealed class NodeInfo    // 节点信息
        {
            public NodeInfo()
            {
                this.area = string.Empty;
                this.device = string.Empty;
                this.IsVisible = true;
                this.nodeRect = new Rectangle();
            }
            public bool isChild;   // 节点是否为孩子节点
            private bool isVisible;      // 该节点是否可见
            public string area;    // 节点信息对应的区域
            public string device;  // 节点信息对应的设备（为空代表节点是区域节点，有设备信息则代表节点是孩子节点）
            public Rectangle nodeRect;   // 节点对应的矩形

            public bool IsExpand;

            public bool IsVisible
            {
                get { return isVisible; }
                set { isVisible = value; }
            }
            /// <summary>
            /// Moves the row vertically only; the X, width and height that InitData set stay as
            /// they are.
            /// </summary>
            public void SetYPos(int y)
            {
                this.nodeRect.Y = y;
            }
        }
    }
}
