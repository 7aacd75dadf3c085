/*
 * Draws a two-level list of areas and their devices, built once from
 * Player.PlayerBase.GetAreaDeviceList(), and reports the device the user clicks to the main form.
 * InitData flattens the dictionary into the nodes array, with each area row followed by its device
 * rows, which start hidden. A click on an area row calls ExpandTheNode or FoldTheNode, which
 * restack the visible rows below it. A click on a visible device row records the selection and,
 * through formMain, centers the map on that device and sets the calendar device. InitDevice has to
 * be called before the first device click, because formMain is used there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace ForestFirePreventionGeography
{
    public partial class DeviceList : UserControl
    {
        const int NodeWidth = 120;       // 区域节点宽度
        const int ChildWidth = 110;      // 设备节点宽度
        const int NodeHeight = 20;       // 节点高度
        /// <summary>
        /// Device rows are indented by this many pixels, and area names are drawn this far to the
        /// right of their +/- sign. SrcPoint also uses it as the top margin.
        /// </summary>
        const int NodeChildWidth = 10;   // 设备节点缩进
        Dictionary<string, List<string>> devices;   // 区域及其设备列表
        /// <summary>
        /// Top-left of the first area row, (0, 10), so the list starts 10 pixels down.
        /// </summary>
        Point SrcPoint;
        NodeInfo[] nodes;
        Rectangle SelRect;      // 选中节点的矩形
        bool bSelNode;          // 是否选中过设备节点
        bool bSelParent;        // 本次点击是否为区域节点
        bool bSelHide;          // 选中的设备节点是否被折叠隐藏
        /// <summary>
        /// Index into nodes of the selected device row. It is 0, the first area row, until a device
        /// is clicked.
        /// </summary>
        int nSelIndex;          // 选中节点的索引
        FormMain formMain;

        private bool IsExpand { get; set; }
        private string SelDevice { get; set; }
        private string SelArea { get; set; }

        string Area = string.Empty;
        string Device = string.Empty;
        /// <summary>
        /// Disposed in Dispose in the designer part.
        /// </summary>
        Font newFont = new Font("Arial Black", 10, FontStyle.Regular);
        Rectangle rectLast = new Rectangle();

        /// <summary>
        /// The control paints itself with double buffering. devices must be loaded before InitData,
        /// because InitData sizes and fills nodes from it.
        /// </summary>
        public DeviceList()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
            devices = Player.PlayerBase.GetAreaDeviceList();
            SrcPoint = new Point(0, NodeChildWidth);
            SelRect = new Rectangle();
            bSelNode = false;
            // Starting as hidden means no highlight is painted until a device row is clicked.
            bSelHide = true;
            bSelParent = false;
            nSelIndex = 0;
            InitData();
        }
        public void InitDevice(FormMain frm)
        {
            this.formMain = frm;
        }

        /// <summary>
        /// Scans the rows in array order and stops at the first hit. An area hit toggles that area;
        /// a device hit changes the selection. Whatever is hit, the control is repainted.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Point pt = e.Location;
            for (int i = 0; i < nodes.Length; i++)
            {
                if (!nodes[i].isChild)
                {
                    if (nodes[i].nodeRect.Contains(pt))       // 点击区域节点，展开或折叠
                    {
                        bSelParent = true;
                        if (nodes[i].IsExpand)
                        {
                            this.FoldTheNode(nodes[i].area);
                            // Folding the area that holds the selected device hides the highlight,
                            // and expanding it shows the highlight again.
                            if (nodes[i].area == nodes[nSelIndex].area)
                                bSelHide = true;
                        }
                        else
                        {
                            this.ExpandTheNode(nodes[i].area);
                            if (nodes[i].area == nodes[nSelIndex].area)
                                bSelHide = false;
                        }
                        // Expanding or folding moves rows, so the highlight rectangle is read
                        // again from the selected node's new position.
                        SelRect = nodes[nSelIndex].nodeRect;
                        break;
                    }
                }
                else
                {
                    // Folded device rows keep their old rectangles, which can overlap rows that
                    // were moved up, so only visible device rows can be hit.
                    if (nodes[i].IsVisible && nodes[i].nodeRect.Contains(pt))    // 点击设备节点
                    {
                        bSelParent = false;
                        SelArea = nodes[i].area;
                        SelDevice = nodes[i].device;
                        SelRect = nodes[i].nodeRect;
                        bSelNode = true;
                        bSelHide = false;
                        nSelIndex = i;
                        break;
                    }
                }
            }
            // An area click leaves bSelParent true, so the form is not told. A click on empty
            // space after a device click leaves the flags unchanged, so the same device is sent
            // again.
            if (bSelNode && !bSelHide && !bSelParent)
            {
                Area = SelArea;
                Device = SelDevice;
                formMain.FocusNodeAtCenter(Area, Device);
                formMain.SetCalendarDevice(Area, Device);
            }
            this.Invalidate();
        }

        /// <summary>
        /// The highlight is filled first, so row outlines and text are drawn over it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (bSelNode && !bSelHide)
                g.FillRectangle(Brushes.DarkGray, SelRect);
            for (int i = 0; i < nodes.Length; i++)
            {
                if (nodes[i].IsVisible)
                {
                    g.DrawRectangle(Pens.Black, nodes[i].nodeRect);
                    if (nodes[i].isChild)
                    {
                        g.DrawString(nodes[i].device, newFont, Brushes.Black, nodes[i].nodeRect);
                    }
                    else
                    {
                        // Area rows show "-" when expanded and "+" when folded at their left edge,
                        // with the name NodeChildWidth pixels to the right.
                        g.DrawString(nodes[i].IsExpand ? "-" : "+", newFont, Brushes.Black, nodes[i].nodeRect.Location);
                        g.DrawString(nodes[i].area, newFont, Brushes.Black, nodes[i].nodeRect.X + NodeChildWidth, nodes[i].nodeRect.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Makes two passes over devices: one counts one row per area plus one per device, the
        /// other fills them. Example: area A with 2 devices and area B with 1 gives 5 rows in the
        /// order A, a1, a2, B, b1, with A at y 10 and B at y 30.
        /// </summary>
        private void InitData()
        {
            int areaIndex = 0;
            int count = 0;
            foreach (var pair in devices)        // 统计节点总数
            {
                count++;
                foreach (string dev in pair.Value)
                    count++;
            }
            nodes = new NodeInfo[count];
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = new NodeInfo();
            }
            count = 0;
            foreach (var pair in devices)
            {
                nodes[count].isChild = false;
                nodes[count].IsVisible = true;
                nodes[count].nodeRect.X = SrcPoint.X;
                // All areas start folded, so area rows are stacked by areaIndex alone. Device rows
                // get no Y here; ExpandTheNode sets it when they are shown.
                nodes[count].nodeRect.Y = SrcPoint.Y + areaIndex * NodeHeight;
                nodes[count].nodeRect.Width = NodeWidth;
                nodes[count].nodeRect.Height = NodeHeight;
                nodes[count].area = pair.Key;
                nodes[count].IsExpand = false;
                count++;
                areaIndex++;
                foreach (string dev in pair.Value)
                {
                    nodes[count].nodeRect.X = SrcPoint.X + NodeChildWidth;
                    nodes[count].nodeRect.Width = ChildWidth;
                    nodes[count].nodeRect.Height = NodeHeight;
                    nodes[count].isChild = true;
                    nodes[count].area = pair.Key;
                    nodes[count].device = dev;
                    nodes[count].IsVisible = false;
                    count++;
                }
            }
        }

        /// <summary>
        /// Each area row comes before its devices in the array, so the linear search finds the area
        /// row first. An unknown name returns without changes. rectLast then walks down the rows:
        /// the area's devices are shown under it, and later visible rows are pushed down. Example
        /// with rows A(10), a1, a2, B(30): expanding A puts a1 at 30, a2 at 50 and B at 70.
        /// </summary>
        private void ExpandTheNode(string Area)     // 展开区域节点，后面的可见节点依次下移
        {
            int index = 0;
            while (index < nodes.Length && nodes[index].area != Area)
                index++;
            if (index == nodes.Length)
                return;
            rectLast = nodes[index].nodeRect;
            nodes[index].IsExpand = true;
            for (int i = index + 1; i < nodes.Length; i++)
            {
                if (nodes[i].area == Area && nodes[i].isChild)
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

        /// <summary>
        /// Hides the area's device rows without moving them, then pulls each later visible row up
        /// to sit 20 pixels below the previous visible one. Rows of other folded areas are skipped
        /// and keep their old positions.
        /// </summary>
        private void FoldTheNode(string Area)       // 折叠区域节点，后面的可见节点依次上移
        {
            int index = 0;
            while (index < nodes.Length && nodes[index].area != Area)
                index++;
            if (index == nodes.Length)
                return;
            rectLast = nodes[index].nodeRect;
            nodes[index].IsExpand = false;
            for (int i = index + 1; i < nodes.Length; i++)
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
    }
}
