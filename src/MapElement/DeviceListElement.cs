/*
 * Lays out and draws a two-level list of areas and their devices, and toggles or selects rows from
 * mouse clicks. LoadDevices turns the area-to-devices dictionary into a flat NodeInfo array in
 * dictionary order, with each area row followed by its device rows, which start hidden. Expanding
 * or folding an area shows or hides its device rows and restacks every visible row below it at
 * NodeHeight spacing. NodeMouseClick sends a hit on an area row to expand or fold, and a hit on a
 * visible device row to the selection fields. DrawNodes paints the current array and needs
 * LoadDevices to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace ForestFirePreventionGeography.MapElement
{
    public class DeviceListElement
    {
        /// <summary>
        /// Area rows are NodeWidth wide. Device rows are ChildWidth wide and indented by
        /// NodeChildWidth, which also offsets the area name past its "+" marker, so both kinds of
        /// row end at the same right edge (10 + 110 = 120).
        /// </summary>
        const int NodeWidth = 120;
        const int ChildWidth = 110;
        const int NodeHeight = 20;
        const int NodeChildWidth = 10;

        Dictionary<string, List<string>> devices;
        /// <summary>
        /// Origin of the layout; only InitData reads it, and LoadDevices resets it to (0, 0) before
        /// building the nodes.
        /// </summary>
        public Point SrcPoint;//绘制的起始点
        private bool isExpand;
        /// <summary>
        /// Flat layout in dictionary order, each area node followed by its device nodes; expand and
        /// fold rely on the children coming after their area.
        /// </summary>
        private NodeInfo[] nodes;

        /// <summary>
        /// Copied from the clicked device row when it is selected; bSelNode says whether it is
        /// drawn.
        /// </summary>
        private Rectangle SelRect;//选中设备的框
        public bool bSelNode;

        private string m_selectedDevice;
        private string m_seletedArea;

        public bool IsExpand { get { return isExpand; } set { isExpand = value; } }
        public string SelDevice { get { return m_selectedDevice; } set { m_selectedDevice = value; } }
        public string SelArea { get { return m_seletedArea; } set { m_seletedArea = value; } }

        private Font newFont = new Font("Arial Black", 10, FontStyle.Regular);
        /// <summary>
        /// Holds the row placed most recently while expand or fold restacks the rows below an area.
        /// </summary>
        private Rectangle rectLast = new Rectangle();
        public DeviceListElement()
        {
            devices = new Dictionary<string, List<string>>();
            SrcPoint = new Point(0, 0);
            SelRect = new Rectangle();
            bSelNode = false;
        }

        public void LoadDevices(Dictionary<string, List<string>> devices)
        {
            // The dictionary is kept by reference and the node array is rebuilt from it, so any
            // earlier expansion state is discarded.
            this.devices = devices;
            IsExpand = false;
            SrcPoint.X = 0;
            SrcPoint.Y = 0;
            InitData();
        }

        public void DrawNodes(Graphics g)
        {

            // The selection highlight is filled first so the row border and text are drawn on top
            // of it.
            if (bSelNode)
                g.FillRectangle(Brushes.DarkGray, SelRect);

            for (int i = 0; i < nodes.Length; i++)
            {
                // Hidden device rows keep their last rectangle, so skipping them here is what
                // keeps them off screen.
                if (nodes[i].IsVisible)
                {
                    g.DrawRectangle(Pens.Black, nodes[i].nodeRect);
                    if (nodes[i].isChild)//是子节点
                    {
                        g.DrawString(nodes[i].device, newFont, Brushes.Black, nodes[i].nodeRect);
                    }
                    else
                    {
                        // Area rows show a "+" at the left edge and the area name NodeChildWidth
                        // to its right; device rows show only the device name, laid out within the
                        // row's rectangle.
                        g.DrawString("+", newFont, Brushes.Black, nodes[i].nodeRect.Location);

                        g.DrawString(nodes[i].area, newFont, Brushes.Black, nodes[i].nodeRect.X + NodeChildWidth, nodes[i].nodeRect.Y);
                    }
                }
            }
        }

        #region nodeInfo
        private void InitData()
        {

            //求节点
            int nparentNodes = 0, nchildNodes = 0, nchildNode = 0;//树节点,子节点数
            // The first pass counts one node per area plus one per device; for example, {A: [a1,
            // a2], B: []} gives 3 nodes.
            foreach (KeyValuePair<string, List<string>> child in devices)
            {
                nparentNodes++;
                foreach (string device in child.Value)
                {
                    nchildNode++;
                }
            }
            nodes = new NodeInfo[nparentNodes + nchildNode];

            for (int i = 0; i < nodes.Length; i++)
            {
                // Every slot gets its own NodeInfo, whose constructor makes it visible with an
                // empty area and device; the fill pass below then overrides those fields.
                nodes[i] = new NodeInfo();
            }

            //遍历数据填充
            //填充树节点
            nchildNode = 0;
            nparentNodes = 0;
            foreach (KeyValuePair<string, List<string>> child in devices)
            {
                nodes[nchildNode].isChild = false;
                nodes[nchildNode].IsVisible = true;
                nodes[nchildNode].nodeRect.X = SrcPoint.X;
                // Area rows are stacked by area index alone, since all device rows start hidden;
                // in the example above, A sits at Y 0 and B at Y 20.
                nodes[nchildNode].nodeRect.Y = SrcPoint.Y + nparentNodes * DeviceListElement.NodeHeight;
                nodes[nchildNode].nodeRect.Width = DeviceListElement.NodeWidth;
                nodes[nchildNode].nodeRect.Height = DeviceListElement.NodeHeight;
                nodes[nchildNode].area = child.Key;
                nodes[nchildNode].IsExpand = false;
                nchildNode++;
                nparentNodes++;

                foreach (string dev in child.Value)
                {
                    // Device rows get X, size and text but no Y; their Y is set when their area is
                    // expanded.
                    nodes[nchildNode].nodeRect.X = SrcPoint.X + NodeChildWidth;
                    nodes[nchildNode].nodeRect.Width = DeviceListElement.ChildWidth;
                    nodes[nchildNode].nodeRect.Height = DeviceListElement.NodeHeight;
                    nodes[nchildNode].isChild = true;
                    nodes[nchildNode].area = child.Key;
                    nodes[nchildNode].device = dev;
                    // Stays hidden until the area is expanded.
                    nodes[nchildNode].IsVisible = false;
                    nchildNode++;
                    nchildNodes++;
                }
            }
        }

        private void ExpandTheNode(string Area)
        {
            //找到相应Area单元节点
            int nChange = 0;
            // The first node with this area is its area row, because an area row comes before its
            // devices in the array. An unknown area leaves the layout unchanged.
            while (nChange < nodes.Length && nodes[nChange].area != Area)
                nChange++;
            if (nChange == nodes.Length)
                return;
            rectLast = nodes[nChange].nodeRect;
            nodes[nChange].IsExpand = true;

            // Walks the rest of the array once. This area's devices are shown and each placed one
            // row below the last placed row, and every other visible row is pushed down after
            // them. With A holding a1 and a2 followed by B, expanding A puts a1 at 20 and a2 at
            // 40, and moves B from 20 to 60.
            for (int i = nChange + 1; i < nodes.Length; i++)
            {
                if (nodes[i].area == Area && nodes[i].isChild)//子节点同时满足
                {
                    nodes[i].SetYPos(rectLast.Y + NodeHeight);
                    nodes[i].IsVisible = true;
                    rectLast = nodes[i].nodeRect;
                }
                else if (nodes[i].IsVisible)
                {
                    nodes[i].SetYPos(rectLast.Y + NodeHeight);
                    rectLast = nodes[i].nodeRect;
                }
            }
        }

        private void FoldTheNode(string Area)
        {
            //找到相应Area单元节点
            int nChange = 0;
            while (nChange < nodes.Length && nodes[nChange].area != Area)
                nChange++;
            if (nChange == nodes.Length)
                return;
            // Uses the same search as ExpandTheNode, then hides the area's devices and pulls each
            // later visible row up under the last placed row. Folding A in the example moves B
            // from 60 back to 20.
            rectLast = nodes[nChange].nodeRect;
            nodes[nChange].IsExpand = false;
            for (int i = nChange + 1; i < nodes.Length; i++)
            {
                if (nodes[i].area == Area && nodes[i].isChild)
                {
                    nodes[i].IsVisible = false;
                }
                else if (nodes[i].IsVisible)
                {
                    nodes[i].SetYPos(rectLast.Y + NodeHeight);
                    rectLast = nodes[i].nodeRect;
                }
            }
        }

        public void NodeMouseClick(Point pt)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                // Area rows are never hidden by this class, so they are hit-tested without a
                // visibility check.
                if (!nodes[i].isChild)
                {
                    if (nodes[i].nodeRect.Contains(pt))
                    {
                        if (nodes[i].IsExpand)
                        {
                            FoldTheNode(nodes[i].area);//收缩节点
                        }
                        else
                        {
                            ExpandTheNode(nodes[i].area);//展开节点
                        }
                        // Clicking an area row toggles it and clears any device selection.
                        bSelNode = false;
                        return;
                    }
                }
                else
                {
                    // Hidden device rows still hold rectangles, so the visibility check stops
                    // clicks on invisible rows from selecting them.
                    if (nodes[i].IsVisible && nodes[i].nodeRect.Contains(pt))
                    {
                        SelArea = nodes[i].area;
                        SelDevice = nodes[i].device;
                        SelRect = nodes[i].nodeRect;
                        bSelNode = true;
                        return;
                    }
                    // Cleared for each device row that misses, while a hit returns with the flag
                    // true. A click on empty space therefore clears the selection whenever any
                    // device row exists.
                    bSelNode = false;
                }
            }
        }
        /// <summary>
        /// 对表现用的结点类型
        /// </summary>
        private sealed class NodeInfo
        {
            /// <summary>
            /// isChild separates device rows from area rows; device rows carry both area and
            /// device, while area rows carry only the area.
            /// </summary>
            public bool isChild;
            public string area;
            public string device; 
            public Rectangle nodeRect;
            private bool isVisible;
            public bool IsVisible
            {
                get { return isVisible; }
                set { isVisible = value; }
            }
            public bool IsExpand;//同级标识
            public NodeInfo()
            {
                area = "";
                device = "";
                IsVisible = true;
                nodeRect = new Rectangle();
            }
            /// <summary>
            /// Only Y changes on a restack; X, width and height stay as InitData set them.
            /// </summary>
            public void SetYPos(int y)
            {
                nodeRect.Y = y;
            }
        }
        #endregion
    }
}
