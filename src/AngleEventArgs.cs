using System;

namespace ForestFirePreventionGeography
{
    //
    // 设备转向事件参数
    public class AngleEventArgs : EventArgs
    {
    }
}
