/*
 * Homes one motion-card axis: ThreadProc enables the servo, starts a homing move in direction
 * _HomeDir, then polls the axis every 5 ms until the card reports it done. An alarm during the
 * move calls DashStop and returns. After the axis stops, success requires no alarm and an origin
 * signal equal to _OrgValue; only then are position and encoder cleared. IsZeroOK starts false and
 * stays false on every early return.
 */
namespace DordaRel.Motion
{
    /// <summary>
    /// 轴回零（E R N 轴，停止方式：减速停止，回零回到原点外，并写入 0）
    /// </summary>
    public class AxisZeroingELN
    {
        private int _CardNum = 0;
        private int _Axis = 0;
        private int _HomeDir = 1;
        private int _OrgValue = 0;
        public AxisZeroingELN(int iCardNum, int iAxis, int iHomeDir, int OrgValue)
        {
            _CardNum = iCardNum;
            _Axis = iAxis;
            _HomeDir = iHomeDir;
            _OrgValue = OrgValue;

            IsZeroOK = false;
        }

        /// <summary>
        /// 指示是否回零成功
        /// </summary>
        public bool IsZeroOK { get; protected set; }

        /// <summary>
        /// 使用线程运行
        /// </summary>
        public void ThreadProc()
        {
            //对轴进行伺服使能操作。
            if (MotionCardHelper.SetServoEnable(_CardNum, _Axis, 0) != 0)
                return;

            //双限+原点复位
            if (MotionCardHelper.GoZeroAxis(_CardNum, _Axis, 0, _HomeDir) != 0)
                return;

            uint ret;
            MotionCardStatusInfo statusinfo;
            // Loops while CheckDone returns 0 and ends on any nonzero value.
            while (MotionCardHelper.CheckDone(_CardNum, _Axis) == 0) //伺服未飞定
            {
                //读取bus.ns寄存器对象,输出状态的regs[0]
                ret = MotionCardHelper.CheckStatus(_CardNum, _Axis);
                //解析电机状态结构
                statusinfo = MotionCardHelper.ParseMotionCardStatusInfo(ret);
                // Aborts homing on an alarm, leaving IsZeroOK false.
                if (statusinfo.ALM == 1)
                {
                    MotionCardHelper.DashStop(_CardNum, _Axis);
                    return;
                }

                System.Threading.Thread.Sleep(5);
            }

            //读取bus.ns寄存器对象,输出状态的regs[0]
            ret = MotionCardHelper.CheckStatus(_CardNum, _Axis);
            //解析电机状态结构
            statusinfo = MotionCardHelper.ParseMotionCardStatusInfo(ret);
            if (statusinfo.ALM == 0)
            {
                // For example, with _OrgValue 1, homing succeeds only if ORG reads 1 once motion
                // has ended.
                IsZeroOK = statusinfo.ORG == _OrgValue;
                if (IsZeroOK)
                {
                    //当前位置清 0
                    MotionCardHelper.SetAxisPos(_CardNum, _Axis, 0);
                    // Both the command position and the encoder count are zeroed, so they agree at
                    // the new origin.
                    MotionCardHelper.SetEncoder(_CardNum, _Axis, 0);
                }
            }
        

        }
    }
}
