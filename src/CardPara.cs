namespace DordaRel.Motion
{
    /// <summary>
    /// 运动控制卡参数
    /// </summary>
    public class CardPara
    {
        /// <summary>
        /// 脉冲输出模式设置
        /// </summary>
        public ushort PulseMode { get; set; }
        /// <summary>
        /// 脉冲当量
        /// </summary>
        public ushort PulseUnit { get; set; }

        /// <summary>
        /// 回零速度模式
        /// </summary>
        public double HomeVelMode { get; set; }
        /// <summary>
        /// 回零模式
        /// </summary>
        public ushort HomeMode { get; set; }
        /// <summary>
        /// 回零信号有效电平
        /// </summary>
        public ushort HomeHighValid { get; set; }
        /// <summary>
        /// 回零方向
        /// </summary>
        public ushort HomeDir { get; set; }
        /// <summary>
        /// 软限位使能设置
        /// </summary>
        public ushort SlValid { get; set; }
        /// <summary>
        /// 设置软限位信号源
        /// </summary>
        public ushort SlSource { get; set; }
        /// <summary>
        /// 软限位停止方式
        /// </summary>
        public ushort SlStopMode { get; set; }
        /// <summary>
        /// 负软限位值
        /// </summary>
        public double SlNlimitValue { get; set; }
        /// <summary>
        /// 正软限位值
        /// </summary>
        public double SlPlimitValue { get; set; }

        /// <summary>
        /// 减速停止信号使能
        /// </summary>
        public ushort DstpValid { get; set; }
        /// <summary>
        /// 减速停止信号有效电平
        /// </summary>
        public ushort DstpHighValid { get; set; }
        /// <summary>
        /// 减速停止信号滤波时间
        /// </summary>
        public uint DstpTime { get; set; }

        /// <summary>
        /// 硬限位使能设置
        /// </summary>
        public ushort ElValid { get; set; }
        /// <summary>
        /// 硬限位停止方式
        /// </summary>
        public ushort ElStopMode { get; set; }
        /// <summary>
        /// 硬限位平电设置
        /// </summary>
        public ushort ElHighValid { get; set; }

        /// <summary>
        /// 伺服正限位输入映射为IO资源类别
        /// </summary>
        public ushort PelMsgMapIoType { get; set; }
        /// <summary>
        /// 伺服正限位输入映射为IO资源索引
        /// </summary>
        public ushort PelMsgMapIoIndex { get; set; }
        /// <summary>
        /// 伺服正限位输入滤波时间
        /// </summary>
        public ushort PelMsgMapIoFilter { get; set; }
        /// <summary>
        /// 伺服负限位输入映射为IO资源类别
        /// </summary>
        public ushort NelMsgMapIoType { get; set; }
        /// <summary>
        /// 伺服负限位输入映射为IO资源索引
        /// </summary>
        public ushort NelMsgMapIoIndex { get; set; }
        /// <summary>
        /// 伺服负限位输入滤波时间
        /// </summary>
        public ushort NelMsgMapIoFilter { get; set; }
        /// <summary>
        /// 伺服原点输入映射为IO资源类别
        /// </summary>
        public ushort OrgMsgMapIoType { get; set; }
        /// <summary>
        /// 伺服原点输入映射为IO资源索引
        /// </summary>
        public ushort OrgMsgMapIoIndex { get; set; }
        /// <summary>
        /// 伺服原点输入滤波时间
        /// </summary>
        public ushort OrgMsgMapIoFilter { get; set; }
        /// <summary>
        /// 伺服急停输入映射为IO资源类别
        /// </summary>
        public ushort EmgMsgMapIoType { get; set; }
        /// <summary>
        /// 伺服急停输入映射为IO资源索引
        /// </summary>
        public ushort EmgMsgMapIoIndex { get; set; }
        /// <summary>
        /// 伺服急停输入滤波时间
        /// </summary>
        public ushort EmgMsgMapIoFilter { get; set; }
        /// <summary>
        /// 伺服减速停止输入映射为IO资源类别
        /// </summary>
        public ushort DstpMsgMapIoType { get; set; }
        /// <summary>
        /// 伺服减速停止输入映射为IO资源索引
        /// </summary>
        public ushort DstpMsgMapIoIndex { get; set; }
        /// <summary>
        /// 伺服减速停止输入滤波时间
        /// </summary>
        public ushort DstpMsgMapIoFilter { get; set; }
        /// <summary>
        /// 伺服报警输入映射为IO资源类别
        /// </summary>
        public ushort AlmMsgMapIoType { get; set; }
        /// <summary>
        /// 伺服报警输入映射为IO资源索引
        /// </summary>
        public ushort AlmMsgMapIoIndex { get; set; }
        /// <summary>
        /// 伺服报警输入滤波时间
        /// </summary>
        public ushort AlmMsgMapIoFilter { get; set; }
        /// <summary>
        /// 伺服就绪信号输入映射为IO资源类别
        /// </summary>
        public ushort RdyMsgMapIoType { get; set; }
        /// <summary>
        /// 伺服就绪信号输入映射为IO资源索引
        /// </summary>
        public ushort RdyMsgMapIoIndex { get; set; }
        /// <summary>
        /// 伺服就绪信号输入滤波时间
        /// </summary>
        public ushort RdyMsgMapIoFilter { get; set; }
        /// <summary>
        /// 伺服定位到达映射为IO资源类别
        /// </summary>
        public ushort InpMsgMapIoType { get; set; }
        /// <summary>
        /// 伺服定位到达映射为IO资源索引
        /// </summary>
        public ushort InpMsgMapIoIndex { get; set; }
        /// <summary>
        /// 伺服定位到达滤波时间
        /// </summary>
        public ushort InpMsgMapIoFilter { get; set; }

        /// <summary>
        /// 编码器计数模式
        /// </summary>
        public ushort EncoderCountMode { get; set; }
        /// <summary>
        /// ez信号有效电平
        /// </summary>
        public ushort EzCountHighValid { get; set; }
        /// <summary>
        /// 伺服报警有效允许
        /// </summary>
        public ushort AlmValid { get; set; }
        /// <summary>
        /// 伺服报警有效电平
        /// </summary>
        public ushort AlmHighValid { get; set; }
        /// <summary>
        /// 伺服到位有效允许
        /// </summary>
        public ushort InpValid { get; set; }
        /// <summary>
        /// 伺服到位有效电平
        /// </summary>
        public ushort InpHighValid { get; set; }


        ///紧急停止设置
        public ushort EMGValid { get; set; }//有效控制
        /// <summary>
        /// Like the other level fields, this is a plain ushort with no range check, so any value
        /// from 0 to 65535 is stored as given, and a new instance starts at 0.
        /// </summary>
        public ushort EMGHighValid { get; set; }//有效电平
        /// <summary>
        /// This is separate from EmgMsgMapIoIndex above, which holds the servo emergency stop input
        /// mapping, and nothing in this class ties the two values together.
        /// </summary>
        public ushort EMGIO { get; set; }//输入IO
    }
}
