/*
 * Overlays a mini-map bitmap and a red frame for the visible part of the map onto a FormMap,
 * drawing from the form's Paint event, which the constructor subscribes to. rectMiniMap gives
 * where the mini-map sits and how big it is. SetVisualInfo scales the frame against that
 * rectangle, so SetRect or Location and Size must be set before it is called.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace ForestFirePreventionGeography
{
    class HawkEyeElement
    {
        Rectangle rectMiniMap;          // 小地图大小位置
        Bitmap miniMap;                 // 小地图背景层
        FormMap parent_frm;
        
        Dictionary<string, Dictionary<string, System.Drawing.Point>> mapPtDevices = new Dictionary<string, Dictionary<string, Point>>();
        public Rectangle HawRect;       // 鹰眼矩形

        public HawkEyeElement(FormMap form)
        {
            parent_frm = form;
            parent_frm.Paint += new PaintEventHandler(parent_Paint);
            rectMiniMap = new Rectangle();
            miniMap = new Bitmap(200, 200);
            HawRect = new Rectangle();
        }
        public Point Location
        {
            get
            {
                return rectMiniMap.Location;
            }
            set
            {
                rectMiniMap.Location = value;
            }
        }
        public Size Size
        {
            get
            {
                return rectMiniMap.Size;
            }
            set
            {
                rectMiniMap.Size = value;
            }
        }

        /// <summary>
        /// Arguments are fractions of the mini-map. Example: with Location (10,10), Size 200×200,
        /// nOffX 0.25 and nW 0.5, the frame starts at X 60 and is 100 wide.
        /// </summary>
        public void SetVisualInfo(float nW, float nH, float nOffX, float nOffY)
        {
            HawRect.Location = new Point(Location.X + (int)(nOffX * Size.Width), Location.Y + (int)(nOffY * Size.Height));
            HawRect.Size = new Size((int)(nW * Size.Width), (int)(nH * Size.Height));
        }
        /// <summary>
        /// When a different bitmap is passed, the previous one is disposed. The passed bitmap is
        /// then held here and is disposed by the next call that replaces it.
        /// </summary>
        public void SetMiniMap(Bitmap map)    // 设置小地图
        {
            if (miniMap != map)
                miniMap.Dispose();
            miniMap = map;
        }
        public void SetRect(Rectangle rect)    // 设置鹰眼大小位置
        {
            rectMiniMap = rect;
        }

        // 把鹰眼部分画到地图上
        void parent_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The mini-map is drawn at its own pixel size at Location. The frame is drawn after it
            // so it stays on top.
            g.DrawImage(miniMap, this.Location);
            this.MarkVisualArea(g);
        }
        void MarkVisualArea(Graphics g)     // 标记可视区域
        {
            g.DrawRectangle(Pens.Red, HawRect);
        }
        void MarkDevices(Graphics g)
        {
        }
    }
}
