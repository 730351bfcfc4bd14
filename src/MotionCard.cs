/*
 * Wraps the LTSMC motion-card calls in static helpers that take int card and axis numbers, narrow
 * them to ushort, and either pass the card's return code through or replace it with a fixed value.
 * InitIOCard sets the shared connection state and CloseIOCard clears it, so a card must be opened
 * successfully before the motion and IO helpers can reach it. Single-axis moves first apply a
 * MotionParam through SetAxisPara and then start the move. The multi-axis helpers set a vector
 * profile on coordinate system 0, poll ChecMutilkDone every 50 ms, and check each non-alarmed axis
 * against its target using CheckStatus, ParseMotionCardStatusInfo and GetAxisPos. Edge detection
 * keeps the last sampled input bits in two static concurrent dictionaries.
 */
using System;
using System.Collections.Generic;

namespace DordaRel.Motion
{
    /// <summary>
    /// 运动控制卡助手类(封装运动控制卡操作)
    /// </summary>
    public class MotionCardHelper
    {
        /// <summary>
        /// True only between a board init in InitIOCard that returns 0 and the next CloseIOCard. It
        /// is one flag for the whole process, not one per card, so closing any card clears it.
        /// </summary>
        public static bool IsConnect { get; private set; }

        #region Function

        /// <summary>
        /// 初始化硬卡
        /// </summary>
        /// <param name="CardNum"></param>
        /// <param name="strIP"></param>
        /// <returns></returns>
        public static int InitIOCard(ushort CardNum, string strIP)
        {
            int rlt = -1;
            uint ui32AxisNum = 0;
            // This result replaces the initial -1. A nonzero value skips the axis query and is
            // returned as it is.
            rlt = LTSMC.smc_board_init(CardNum, 2, strIP, 0);
            if (rlt == 0)
            {
                // The card is marked connected as soon as the board init returns 0, even if the
                // axis count query that follows fails.
                IsConnect = true;
                rlt = LTSMC.smc_get_total_axes(CardNum, ref ui32AxisNum);
                if (rlt == 0)
                {
                    // Indexer assignment adds or overwrites, so opening the same card again
                    // replaces its stored axis count. In this branch the method returns the
                    // axis-query code.
                    CardAndAxisNum[CardNum] = ui32AxisNum;
                }
            }
            return rlt;
        }

        /// <summary>
        /// 关闭IO卡
        /// </summary>
        /// <param name="CardNum"></param>
        /// <returns></returns>
        public static int CloseIOCard(ushort CardNum)
        {
            int rlt = 0;
            rlt = LTSMC.smc_board_close(CardNum);//关闭接口卡
            // The flag and the whole axis-count table are cleared whatever card number was passed,
            // and even when the close call returns a nonzero code, which is still returned.
            IsConnect = false;
            CardAndAxisNum.Clear();
            return rlt;
        }

        #endregion

        /// <summary>
        /// 轴归零（使用单击法）
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="iHomeDir"></param>
        /// <returns></returns>
        public static bool GoZeroAxis(int _iCardNum, int _iAxis, int iHomeDir)
        {
            // The zeroing routine runs on its own thread and Join blocks the caller until it ends.
            // IsZeroOK is read only after that, so this overload reports a finished outcome rather
            // than a started one.
            AxisZeroingELN threadEln = new AxisZeroingELN(_iCardNum, _iAxis, iHomeDir, 1);
            System.Threading.Thread threadZeroELn = new System.Threading.Thread(threadEln.ThreadProc);
            threadZeroELn.Start();
            threadZeroELn.Join();
            return threadEln.IsZeroOK;
        }

       
        /// <summary>
        /// 轴归零(实际使用)
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="_iResetType">1-使用普通卡回零 2-使用单击法回零</param>
        /// <param name="_iHomeDir"></param>
        /// <returns></returns>
        public static int GoZeroAxis(int _iCardNum, int _iAxis, int _iResetType, int _iHomeDir)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;

            // The profile is chosen from the card and axis pair, with conditions tried in order.
            // Axis 5 on any card and axis 0 on card 1 get 1000–50000, axis 1 on any card and axis
            // 0 on card 0 get 10000–40000, and every other axis gets 20000–30000. For example,
            // card 1 axis 1 falls to the second branch and homes at 10000–40000.
            double minVel = 1000;
            double maxVel = 2000;
            if ((_iAxis == 0 && _iCardNum == 1) || _iAxis == 5)
            {
                minVel = 1000;
                maxVel = 50000;
            }
            else if ((_iAxis == 0 && _iCardNum == 0) || _iAxis == 1)
            {
                minVel = 10000;
                maxVel = 40000;
            }
            else
            {
                minVel = 20000;
                maxVel = 30000;
            }


            short rtn = -1;

            // Homing always uses acceleration and deceleration times of 0.1 and a stop speed of 0.
            // If the profile is rejected, its error code is returned and no home move starts.
            rtn = LTSMC.smc_set_profile_unit(iCardNum, iAxis, minVel, maxVel, 0.1, 0.1, 0.0);
            if (rtn != 0)
                return rtn;

            // The return value only tells whether the home move was started; completion has to be
            // checked separately, for example with CheckDone.
            rtn = LTSMC.smc_home_move(iCardNum, iAxis);
            return rtn;
        }

        /// <summary>
        /// 设置运动参数
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="_iElLogic"></param>
        /// <returns></returns>
        static int SetMotionPara(int _iCardNum, int _iAxis, int _iElLogic)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            ushort iElLogic = (ushort)_iElLogic;

            ushort iElvalid = 1;
            // Limit detection is always switched on here, and only the active logic level comes
            // from the caller.
            return LTSMC.smc_set_el_mode(iCardNum, iAxis, iElvalid, iElLogic, 0);
        }

        /// <summary>
        /// 设置伺服使能
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="_iServo">0-减能 1-使能</param>
        /// <returns></returns>
        public static int SetServoEnable(int _iCardNum, int _iAxis, int _iServo)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            ushort iServo = (ushort)_iServo;
            // The servo-on pin is read first. If it already has the requested level, 0 is returned
            // without writing, so repeated calls leave the output untouched.
            if (LTSMC.smc_read_sevon_pin(iCardNum, iAxis) == iServo)
            {
                return 0;
            }

            return LTSMC.smc_write_sevon_pin(iCardNum, iAxis, iServo);
        }

        /// <summary>
        /// Applies paramSpeed to the axis and then dispatches on the case-sensitive move type.
        /// "Point" starts a positional move of _iDistance, "Continue" starts a constant-speed move,
        /// and "Change" alters the running speed to _dlSpeed. Any other string returns -1, but by
        /// then the profile has already been written.
        /// </summary>
        public static int MoveAxis(int _iCardNum, int _iAxis, string _strMoveType, int _iPara, int _iDistance, double _dlSpeed, MotionParam paramSpeed)
        {
            int rlt = 0;
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            ushort iPara = (ushort)_iPara;//iPara:1代表绝对运动 其他值代表相对运动
            SetAxisPara(_iCardNum, _iAxis, paramSpeed);
            switch (_strMoveType)
            {
                case "Point":
                    rlt = LTSMC.smc_pmove_unit(iCardNum, iAxis, _iDistance, iPara);
                    break;
                case "Continue":
                    // The same iPara value is passed here as in the point move.
                    rlt = LTSMC.smc_vmove(iCardNum, iAxis, iPara);
                    break;
                case "Change":
                    rlt = LTSMC.smc_change_speed(iCardNum, iAxis, _dlSpeed, 0.0);
                    break;
                default:
                    rlt = -1;
                    break;
            }
            return rlt;
        }

        /// <summary>
        /// 指定速度移动单轴到指定位置
        /// </summary>
        /// <param name="_iCardNum">卡号</param>
        /// <param name="_iAxis">轴号</param>
        /// <param name="_iPosiMode">0:相对坐标 1为绝对坐标</param>
        /// <param name="_iDistance">相对距离或绝对坐标（um）</param>
        /// <param name="paramSpeed">运动参数</param>
        /// <returns></returns>
        public static int MoveAxisPoint(int _iCardNum, int _iAxis, int _iPosiMode, double _iDistance, MotionParam paramSpeed)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            // The profile is written before the move so that the move uses paramSpeed. The return
            // value is the move-start code, not a confirmation of arrival.
            SetAxisPara(_iCardNum, _iAxis, paramSpeed);
            return LTSMC.smc_pmove_unit(iCardNum, iAxis, _iDistance, (ushort)_iPosiMode);//单位为um
        }
        /// <summary>
        /// 多轴连续插补（一般用不到）
        /// </summary>
        /// <param name="ICardNum"></param>
        /// <param name="AxisNums"></param>
        /// <param name="TarPos"></param>
        /// <param name="mvel"></param>
        public static bool MoveContinueLineAxis(int ICardNum,ushort[] AxisNums,double[] TarPos,double mvel)
        {
            // Queues one straight segment to absolute targets on coordinate system 0 as a
            // continuous-interpolation list, waits for the coordinate system to stop, then checks
            // positions. The arrays must have equal length and at least two axes; otherwise false
            // is returned before anything is sent to the card.
            int rlt;
            ushort iCardNum = (ushort)ICardNum;

            //目标移动的距离和移动的轴的个数相同
            if (AxisNums.Length != TarPos.Length||AxisNums.Length<2)
                return false;
            //插补轴设置为非伺服
            foreach(var item in AxisNums)
                SetServoEnable(iCardNum, item, 0);

            // The speed ratio is reset to 1.0 and the vector profile starts at half of mvel. For
            // example, mvel 20000 gives a start speed of 10000 and a maximum of 20000.
            LTSMC.smc_conti_change_speed_ratio(iCardNum, 0, 1.0);
            LTSMC.smc_set_vector_profile_unit(iCardNum, 0, mvel / 2, mvel, 0.1, 0.1, 0.0);
            LTSMC.smc_set_vector_s_profile(iCardNum, 0, 0, 0.0);

            LTSMC.smc_conti_set_blend(iCardNum, 0, 0);//设置不前瞻预处理规划
            // Coordinate system 0 is stopped and its speed ratio set again before the list is
            // opened, so the new list starts from a halted coordinate system.
            LTSMC.smc_stop_multicoor(iCardNum, 0, 1);
            LTSMC.smc_conti_change_speed_ratio(iCardNum, 0, 1.00);
            //0:表示轴连续插补
            LTSMC.smc_conti_open_list(iCardNum, 0, (ushort)AxisNums.Length, AxisNums);
            LTSMC.smc_conti_start_list(iCardNum, 0);

            //插补点为绝对位置
            rlt = LTSMC.smc_conti_line_unit(iCardNum, 0, (ushort)AxisNums.Length, AxisNums, TarPos, 1, 1);
            rlt = LTSMC.smc_conti_close_list(iCardNum, 0);

            if(rlt!=0)
            {
                return false;
            }

            // Polls every 50 ms until the coordinate system reports done. A run state of 5 ends
            // the wait with false; if the stop reason is nonzero, an attached debugger is also
            // broken into first.
            while (ChecMutilkDone(iCardNum, 0) == 0)
            {
                if (5 == LTSMC.smc_conti_get_run_state(iCardNum, 0))//0x04急停时主动减速一步停 0x05限位暂停
                {
                    int stopR = 0;
                    foreach (ushort item in AxisNums)
                    {
                        LTSMC.smc_get_stop_reason(iCardNum, 0, ref stopR);
                        if(stopR!=0)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        return false;
                    }
                 
                }
                System.Threading.Thread.Sleep(50);
            }

            // Axes in alarm are skipped. Every other axis must be within 100 position units of its
            // target; a target of 5000 accepts readings from 4900 to 5100.
            for (int i = 0; i < AxisNums.Length; i++)
            {
                uint uStatus = CheckStatus(iCardNum, AxisNums[i]);
                MotionCardStatusInfo status = ParseMotionCardStatusInfo(uStatus);
                if (status.ALM == 0)
                {
                    double CurrentPos = GetAxisPos(iCardNum, AxisNums[i]);
                    if (Math.Abs(CurrentPos - TarPos[i]) > 100)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 多轴非连续插补（点到点）
        /// </summary>
        /// <param name="ICardNum"></param>
        /// <param name="AxisNums"></param>
        /// <param name="TarPos"></param>
        /// <param name="mvel"></param>
        public static bool MoveLineAxis(int ICardNum, ushort[] AxisNums, double[] TarPos, double mvel)
        {
            // Point-to-point variant: a single smc_line_unit call moves all listed axes together
            // to absolute targets on coordinate system 0. It uses the same length checks and
            // vector profile as the continuous version, but no list.
            int rlt;
            ushort iCardNum = (ushort)ICardNum;

            //目标移动的距离和移动的轴的个数相同
            if (AxisNums.Length != TarPos.Length || AxisNums.Length < 2)
                return false;

            //插补轴设置为非伺服
            foreach (var item in AxisNums)
                SetServoEnable(iCardNum, item, 0);

            LTSMC.smc_set_vector_profile_unit(iCardNum, 0, mvel / 2, mvel, 0.1, 0.1, 0.0);
            LTSMC.smc_set_vector_s_profile(iCardNum, 0, 0, 0.0);


            rlt = LTSMC.smc_line_unit(iCardNum, 0, (ushort)AxisNums.Length, AxisNums, TarPos, 1);


            if (rlt != 0)
            {
                return false;
            }

            // Waits in 50 ms steps. On run state 5 it logs each axis's nonzero stop reason and
            // leaves the wait without returning, so the position check below still decides the
            // result.
            while (ChecMutilkDone(iCardNum, 0) == 0)
            {
                if (5 == LTSMC.smc_conti_get_run_state(iCardNum, 0))//0x04急停时主动减速一步停 0x05限位暂停
                {
                    int stopR = 0;
                    foreach (ushort item in AxisNums)
                    {
                        LTSMC.smc_get_stop_reason(iCardNum, item, ref stopR);
                        if (stopR != 0)
                        {
                            System.Diagnostics.Debug.WriteLine(string.Format("axis={0}stop reason={1}",item,stopR));
                        }
                    }

                    break;

                }
                System.Threading.Thread.Sleep(50);
            }

            // Uses the same acceptance rule as the continuous version: alarmed axes are skipped,
            // and any other axis more than 100 units from its target returns false after any
            // nonzero stop reason is logged.
            for (int i = 0; i < AxisNums.Length; i++)
            {
                uint uStatus = CheckStatus(iCardNum, AxisNums[i]);
                MotionCardStatusInfo status = ParseMotionCardStatusInfo(uStatus);
                if (status.ALM == 0)
                {
                    double CurrentPos = GetAxisPos(iCardNum, AxisNums[i]);
                    if (Math.Abs(CurrentPos - TarPos[i]) > 100)
                    {
                        int stopR = 0;
                        LTSMC.smc_get_stop_reason(iCardNum, 0, ref stopR);
                        if (stopR != 0)
                        {
                            System.Diagnostics.Debug.WriteLine(string.Format("axis={0}stop reason={1}", AxisNums[i], stopR));
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 移动到指定坐标(多段坐标，类似二维码坐标运动)
        /// </summary>
        /// <param name="ICardNum"></param>
        /// <param name="AxisNums"></param>
        /// <param name="XTarPos"></param>
        /// <param name="YTarPos"></param>
        /// <param name="mvel"></param>
        /// <returns></returns>
        public static bool MoveLineAxisByMutilPos(int ICardNum, ushort[] AxisNums, double[] XTarPos, double[] YTarPos, double mvel)
        {
            // Builds one continuous list of straight segments through every (X, Y) pair in order,
            // using the first two entries of AxisNums as X and Y. It succeeds only if those axes
            // end up near the last pair. The X and Y arrays must have equal length, and AxisNums
            // needs at least two entries.
            int rlt=-1;
            ushort iCardNum = (ushort)ICardNum;

            //目标移动的距离和移动的轴的个数相同
            if (YTarPos.Length != XTarPos.Length || AxisNums.Length < 2)
                return false;

            //插补轴设置为非伺服
            foreach (var item in AxisNums)
                SetServoEnable(iCardNum, item, 0);

            LTSMC.smc_set_vector_profile_unit(iCardNum, 0, mvel / 2, mvel, 0.1, 0.1, 0.0);
            LTSMC.smc_set_vector_s_profile(iCardNum, 0, 0, 0.0);

            // The list and every segment name exactly two axes, so AxisNums entries beyond the
            // first two are not moved. They are still written by SetServoEnable and checked below.
            LTSMC.smc_conti_open_list(iCardNum, 0, 2, AxisNums);
            LTSMC.smc_conti_start_list(iCardNum, 0);
            for (int i = 0; i < XTarPos.Length; i++)
            {
                // Each pair becomes its own absolute segment; X {0, 100} with Y {0, 50} runs to
                // (0, 0) and then to (100, 50). The return codes of individual segments are
                // discarded.
                LTSMC.smc_conti_line_unit(iCardNum, 0, 2, AxisNums, new double[] { XTarPos[i], YTarPos[i] }, 1, 1);
            }
            rlt = LTSMC.smc_conti_close_list(iCardNum, 0);

            if (rlt != 0)
            {
                return false;
            }

            // As in MoveLineAxis, run state 5 logs stop reasons and ends the wait without failing
            // at that point.
            while (ChecMutilkDone(iCardNum, 0) == 0)
            {
                if (5 == LTSMC.smc_conti_get_run_state(iCardNum, 0))//0x04急停时主动减速一步停 0x05限位暂停
                {
                    int stopR = 0;
                    foreach (ushort item in AxisNums)
                    {
                        LTSMC.smc_get_stop_reason(iCardNum, item, ref stopR);
                        if (stopR != 0)
                        {
                            System.Diagnostics.Debug.WriteLine(string.Format("axis={0}stop reason={1}", item, stopR));
                        }
                    }
                    break;
                }
                System.Threading.Thread.Sleep(50);
            }
            //X轴Y轴停止收敛动态等待
            foreach (var axis in AxisNums)
            {
                // Settling wait: the encoder is sampled every 20 ms until two successive readings
                // differ by at most 5 counts. Starting encoderChange at 10 forces at least one
                // sample. An axis that keeps drifting more than 5 counts per 20 ms keeps this loop
                // running.
                int encoderChange = 10;
                int lastEncoder = LTSMC.smc_get_encoder(iCardNum, axis);
                while (encoderChange > 5)
                {
                    System.Threading.Thread.Sleep(20);
                    int itempEncoder = LTSMC.smc_get_encoder(iCardNum, axis);
                    encoderChange = Math.Abs(itempEncoder - lastEncoder);
                    lastEncoder = itempEncoder;
                }
            }
           
            for (int i = 0; i < AxisNums.Length; i++)
            {
                uint uStatus = CheckStatus(iCardNum, AxisNums[i]);
                MotionCardStatusInfo status = ParseMotionCardStatusInfo(uStatus);
                if (status.ALM == 0)
                {
                    double CurrentPos = GetAxisPos(iCardNum, AxisNums[i]);
                    // Index 0 is compared with the last X target and every later index with the
                    // last Y target, using the 100-unit tolerance. With a last pair of (100, 50),
                    // X is accepted from 0 to 200.
                    if (Math.Abs(CurrentPos - (i == 0 ? XTarPos : YTarPos)[XTarPos.Length - 1]) > 100)
                    {
                        int stopR = 0;
                        LTSMC.smc_get_stop_reason(iCardNum, 0, ref stopR);
                        if (stopR != 0)
                        {
                            System.Diagnostics.Debug.WriteLine(string.Format("axis={0}stop reason={1}", AxisNums[i], stopR));
                        }
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 指定速度移动单轴到指定位置(搜索用)
        /// </summary>
        /// <param name="CardNum"></param>
        /// <param name="XAxis"></param>
        /// <param name="Tarpos"></param>
        /// <param name="mvel"></param>
        /// <returns></returns>
        public static bool MoveAxisByVel(int CardNum, int XAxis, double Tarpos, double mvel)
        {
            // Moves one axis to an absolute target with start speed 500 and maximum mvel, polling
            // every 5 ms and stopping the axis on alarm. It then waits for the encoder to settle
            // and accepts only a final position strictly within 50 units of the target.
            int mode = 1;//mode=0为相对坐标 mode=1为绝对坐标

            double startv = 500;//开始速度
            MotionParam motionPara = new MotionParam
            {
                MinVel = startv,
                MaxVel = mvel,
                TAcc = 0.1,
                TDec = 0.1,
                StopVel = 0,
                SPara = 0.01
            };
            // The servo pin is written with level 0, as in the interpolation helpers, before the
            // move starts.
            SetServoEnable(CardNum, XAxis, 0);
            int rlt = MoveAxisPoint(CardNum, XAxis, mode, Tarpos, motionPara);
            if (rlt != 0)
            {
                return false;
            }
            uint uStatus;
            MotionCardStatusInfo status;
            // CheckDone returns 0 while the axis moves. An alarm seen during motion triggers
            // DashStop and returns false at once.
            while (CheckDone(CardNum, XAxis) == 0)
            {
                uStatus = CheckStatus(CardNum, XAxis);
                status = ParseMotionCardStatusInfo(uStatus);
                if (status.ALM == 1)
                {
                    DashStop(CardNum, XAxis);
                    return false;
                }
                System.Threading.Thread.Sleep(5);
            }
            // Same settling rule as the multi-axis helper: sample every 20 ms until the change is
            // 5 counts or less.
            int encoderChange = 10;
            int lastEncoder = LTSMC.smc_get_encoder((ushort)CardNum, (ushort)XAxis);
            while (encoderChange > 5)
            {
                System.Threading.Thread.Sleep(20);
                int itempEncoder = LTSMC.smc_get_encoder((ushort)CardNum, (ushort)XAxis);
                encoderChange = Math.Abs(itempEncoder - lastEncoder);
                lastEncoder = itempEncoder;
            }
            uStatus = CheckStatus(CardNum, XAxis);
            status = ParseMotionCardStatusInfo(uStatus);
            // The tolerance here is below 50, not the 100 used by the interpolation helpers; a
            // target of 3000 accepts 2951 to 3049. An alarm at the end returns false regardless of
            // position.
            if (status.ALM == 0)
            {
                double CurrentPos = GetAxisPos(CardNum, XAxis);
                if (Math.Abs(CurrentPos - Tarpos) < 50)
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// 获取某轴指令位置
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <returns></returns>
        public static double GetAxisPos(int _iCardNum, int _iAxis)
        {
            // The call's return code is discarded. If the call fails, the caller gets whatever the
            // ref variable then holds, which starts at 0.
            double dlActPosi = 0;
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            LTSMC.smc_get_position_unit(iCardNum, iAxis, ref dlActPosi);
            return dlActPosi;
        }

        /// <summary>
        /// 停止某轴运动
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <returns></returns>
        public static int DashStop(int _iCardNum, int _iAxis)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            // Always returns 0. The stop call's result is not passed back; only the axis number
            // goes to the debug output.
            LTSMC.smc_stop(iCardNum, iAxis,1);
            System.Diagnostics.Debug.WriteLine(string.Format("axis={0} stop",iAxis));
            return 0;
        }

        /// <summary>
        /// 急停
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <returns></returns>
        public static int EmgStop(int _iCardNum)
        {
            ushort iCardNum = (ushort)_iCardNum;
            // Stops the whole card rather than one axis, and always reports 0.
            LTSMC.smc_emg_stop(iCardNum);
            return 0;
        }

        /// <summary>
        /// 设置通用输出信号指定位置
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iBitNumber"></param>
        /// <param name="_iOn_Off">0-开出 1-关出</param>
        /// <returns></returns>
        public static int SetOutput(int _iCardNum, int _iBitNumber, int _iOn_Off)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iBitnumber = (ushort)_iBitNumber;
            ushort i_onoff = (ushort)_iOn_Off;
            return LTSMC.smc_write_outbit(iCardNum, iBitnumber, i_onoff);
        }
        /// <summary>
        /// 设置通用IO卡输出值
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="OutValue"></param>
        /// <returns></returns>
        public static int SetBoardOutput(int _iCardNum, UInt32 OutValue)
        {
            ushort iCardNum = (ushort)_iCardNum;
            // Writes every output of port 0 in one call, so bits cleared in OutValue are written
            // as 0 along with the bits that are set.
            return LTSMC.smc_write_outport(iCardNum, 0, OutValue);
        }

        /// <summary>
        /// 得到通用输出信号某位的状态
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iBitNumber"></param>
        /// <returns>0-开 1-关</returns>
        public static int GetOutput(int _iCardNum, int _iBitNumber)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iBitnumber = (ushort)_iBitNumber;
            return LTSMC.smc_read_outbit(iCardNum, iBitnumber);
        }
        /// <summary>
        /// 得到IO板总输出的值
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <returns></returns>
        public static int GetBoardOutput(int _iCardNum)
        {
            ushort iCardNum = (ushort)_iCardNum;
            return (int)LTSMC.smc_read_outport(iCardNum, 0);
        }

        /// <summary>
        /// 得到单个通用输入信号 
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iBitNumber"></param>
        /// <returns>0-无input 1-有input</returns>
        public static int GetInput(int _iCardNum, int _iBitNumber)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iBitnumber = (ushort)_iBitNumber;
            return LTSMC.smc_read_inbit(iCardNum, iBitnumber);
        }
        /// <summary>
        /// 得到IO板上所有输入信号的值
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <returns></returns>
        public static int GetBoardInput(int _iCardNum)
        {
            ushort iCardNum = (ushort)_iCardNum;
            return (int)LTSMC.smc_read_inport(iCardNum, 0);
        }

        /// <summary>
        /// 是否为上升沿
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iBitNumber"></param>
        /// <returns></returns>
        public static int GetRisingEdge(int _iCardNum, int _iBitNumber)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iBitnumber = (ushort)_iBitNumber;
            Int16 iNowInbit = LTSMC.smc_read_inbit(iCardNum, iBitnumber);
            Int16 iOldInbit;
            // On the first call for a key, TryGetValue leaves iOldInbit at 0, so a bit that is
            // already 1 reports a rising edge. With card 1 and bit 3, the key is 1 << 16 | 3 =
            // 65539.
            _sOldInbitR.TryGetValue(iCardNum << 16 | iBitnumber, out iOldInbit);
            Int32 RealRes = (iOldInbit == 0 && iNowInbit == 1) ? 1 : 0;
            // Each call samples and then stores the bit, so an edge is reported once, to the first
            // caller after it. Two pollers of the same bit therefore split its edges. The
            // falling-edge method keeps its own dictionary and does not disturb this one.
            _sOldInbitR[iCardNum << 16 | iBitnumber] = iNowInbit;
            return RealRes;
        }

        /// <summary>
        /// 是否为下降沿
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iBitNumber"></param>
        /// <returns></returns>
        public static int GetFallingEdge(int _iCardNum, int _iBitNumber)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iBitnumber = (ushort)_iBitNumber;
            Int16 iNowInbit = LTSMC.smc_read_inbit(iCardNum, iBitnumber);
            Int16 iOldInbit;
            // With no stored history the old value is 0, so the first call never reports a falling
            // edge. A falling edge needs a stored 1 followed by a 0 reading.
            _sOldInbitF.TryGetValue(iCardNum << 16 | iBitnumber, out iOldInbit);
            Int32 RealRes = (iOldInbit == 1 && iNowInbit == 0) ? 1 : 0;
            _sOldInbitF[iCardNum << 16 | iBitnumber] = iNowInbit;
            return RealRes;
        }

        /// <summary>
        /// 设置轴运动参数
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="_motionPara"></param>
        /// <returns></returns>
        public static int SetAxisPara(int _iCardNum, int _iAxis, MotionParam _motionPara)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            // The return codes of both card calls are ignored and 0 is always returned, so a
            // rejected profile is not seen by MoveAxis, MoveAxisPoint or MoveAxisByVel.
            LTSMC.smc_set_profile_unit(iCardNum, iAxis, _motionPara.MinVel, _motionPara.MaxVel, _motionPara.TAcc, _motionPara.TDec, _motionPara.StopVel);
            // The S-curve value goes to slot 0, the same slot GetAxisPara reads back.
            LTSMC.smc_set_s_profile(iCardNum, iAxis, 0, _motionPara.SPara);
            return 0;
        }

        /// <summary>
        /// 获取某轴的运行速度
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="_motionPara"></param>
        /// <returns></returns>
        public static int GetAxisPara(int _iCardNum, int _iAxis, out MotionParam _motionPara)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            double dlMin = 0, dlMax = 0, dlAcc = 0, dlDec = 0, dlStop = 0, SParaTemp = 0;
            // A new MotionParam is always assigned to the out parameter and filled from the card's
            // current profile. If either read fails, its fields stay 0 and the method still
            // returns 0.
            _motionPara = new MotionParam();
            LTSMC.smc_get_profile_unit(iCardNum, iAxis, ref dlMin, ref dlMax, ref dlAcc, ref dlDec, ref dlStop);
            LTSMC.smc_get_s_profile(iCardNum, iAxis, 0, ref SParaTemp);
            _motionPara.MinVel = dlMin;
            _motionPara.MaxVel = dlMax;
            _motionPara.TAcc = dlAcc;
            _motionPara.TDec = dlDec;
            _motionPara.StopVel = dlStop;
            _motionPara.SPara = SParaTemp;
            return 0;
        }

        /// <summary>
        /// 检测运动是否停止
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <returns></returns>
        public static int CheckDone(int _iCardNum, int _iAxis)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            // Returns the raw card code. The helpers in this class treat 0 as still moving and
            // keep polling until it changes.
            return LTSMC.smc_check_done(iCardNum, iAxis);
        }

        /// <summary>
        /// 检测插补（连续插补）运动是否停止
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="Crd"></param>
        /// <returns></returns>
        public static int ChecMutilkDone(int _iCardNum,int Crd)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iCrd=(ushort)Crd;
            // Takes a coordinate-system number instead of an axis; every multi-axis helper here
            // passes 0.
            return LTSMC.smc_check_done_multicoor(iCardNum, iCrd);
        }

        /// <summary>
        /// 得到某轴的状态，返回值是一个uint
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <returns></returns>
        public static uint CheckStatus(int _iCardNum, int _iAxis)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            return LTSMC.smc_axis_io_status(iCardNum, iAxis);
        }

        /// <summary>
        /// 解析某轴的状态信息
        /// </summary>
        /// <param name="uStatus"></param>
        /// <returns></returns>
        public static MotionCardStatusInfo ParseMotionCardStatusInfo(uint uStatus)
        {
            // Each flag is one bit. ALM, ELP, ELN, EMG and ORG are bits 0 to 4, and SLP, SLN, INP
            // and EZ are bits 6 to 9. For example, 0x41 sets bits 0 and 6, giving ALM 1 and SLP 1
            // with every other field 0.
            MotionCardStatusInfo infoStatus = new MotionCardStatusInfo();
            uint uFlag = 0x00000001;
            infoStatus.ALM = ((uStatus & uFlag) == 0) ? 0 : 1;
            uFlag <<= 1;
            infoStatus.ELP = ((uStatus & uFlag) == 0) ? 0 : 1;
            uFlag <<= 1;
            infoStatus.ELN = ((uStatus & uFlag) == 0) ? 0 : 1;
            uFlag <<= 1;
            infoStatus.EMG = ((uStatus & uFlag) == 0) ? 0 : 1;
            uFlag <<= 1;
            infoStatus.ORG = ((uStatus & uFlag) == 0) ? 0 : 1;
            // The shift by 2 steps over bit 5, which no field reads.
            uFlag <<= 2;
            infoStatus.SLP = ((uStatus & uFlag) == 0) ? 0 : 1;
            uFlag <<= 1;
            infoStatus.SLN = ((uStatus & uFlag) == 0) ? 0 : 1;
            uFlag <<= 1;
            infoStatus.INP = ((uStatus & uFlag) == 0) ? 0 : 1;
            uFlag <<= 1;
            infoStatus.EZ = ((uStatus & uFlag) == 0) ? 0 : 1;
            return infoStatus;
        }

        /// <summary>
        /// 获取编码器坐标
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <returns></returns>
        public static int GetEncoder(int _iCardNum, int _iAxis)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            return LTSMC.smc_get_encoder(iCardNum, iAxis);
        }

        /// <summary>
        /// 设置编码器坐标
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="_iEncoder">位置</param>
        /// <returns></returns>
        public static int SetEncoder(int _iCardNum, int _iAxis, int _iEncoder)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            // The card call's return code is discarded and 0 is always reported.
            LTSMC.smc_set_encoder(iCardNum, iAxis, _iEncoder);
            return 0;
        }

        /// <summary>
        /// 设置轴位置
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="_iPosition"></param>
        /// <returns></returns>
        public static int SetAxisPos(int _iCardNum, int _iAxis, int _iPosition)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            // The position arrives as an int, so fractional positions cannot be set through this
            // method. The result is always 0.
            LTSMC.smc_set_position_unit(iCardNum, iAxis, _iPosition);
            return 0;
        }

        /// <summary>
        /// 设置硬卡参数
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxisNum"></param>
        /// <param name="_cardPara"></param>
        /// <returns></returns>
        public static bool SetCardPara(int _iCardNum, int _iAxisNum, CardPara _cardPara)
        {
            // Writes the full axis configuration from CardPara in a fixed sequence. Return codes
            // are not checked; false is returned only when a call throws, and any calls after it
            // are skipped.
            Boolean blBackFlag = true;
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxisNum = (ushort)_iAxisNum;
            try
            {
                LTSMC.smc_set_pulse_outmode(iCardNum, iAxisNum, _cardPara.PulseMode);    //设置脉冲
                LTSMC.smc_set_home_pin_logic(iCardNum, iAxisNum, _cardPara.HomeHighValid, 0); //org有效逻辑
                LTSMC.smc_set_homemode(iCardNum, iAxisNum, _cardPara.HomeDir, _cardPara.HomeVelMode, _cardPara.HomeMode, 0);  //回原点方向
                LTSMC.smc_set_softlimit_unit(iCardNum, iAxisNum, _cardPara.SlValid, _cardPara.SlSource, _cardPara.SlStopMode, _cardPara.SlNlimitValue, _cardPara.SlPlimitValue);
                LTSMC.smc_set_el_mode(iCardNum, iAxisNum, _cardPara.ElValid, _cardPara.ElHighValid, _cardPara.ElStopMode);    //正限位
                LTSMC.smc_set_dstp_mode(iCardNum, iAxisNum, _cardPara.DstpValid, _cardPara.DstpHighValid, _cardPara.DstpTime);   //减速停止
                LTSMC.smc_set_counter_inmode(iCardNum, iAxisNum, _cardPara.EncoderCountMode);//输入脉冲计数器模式
                LTSMC.smc_set_ez_mode(iCardNum, iAxisNum, _cardPara.EzCountHighValid, 0, 0);//Ez信号逻辑
                LTSMC.smc_set_alm_mode(iCardNum, iAxisNum, _cardPara.AlmValid, _cardPara.AlmHighValid, 0);    //报警信号
                LTSMC.smc_set_inp_mode(iCardNum, iAxisNum, _cardPara.InpValid, _cardPara.InpHighValid); //到位信号
                // The map arguments 3 and 6 are fixed; only the input index comes from EMGIO.
                LTSMC.smc_set_axis_io_map(iCardNum, iAxisNum, 3, 6, _cardPara.EMGIO, 0);  //emg停止
                LTSMC.smc_set_emg_mode(iCardNum, iAxisNum, _cardPara.EMGValid, _cardPara.EMGHighValid);  //EMG有效逻辑
            }
            catch (Exception)
            {
                blBackFlag = false;
            }
            return blBackFlag;
        }

        /// <summary>
        /// 将配置文件写入硬卡中
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public static int WriteConfigToCard(int _iCardNum,string FilePath)
        {
            // The path string itself, not the file content, is converted with Encoding.Default and
            // handed to the download call.
            byte[] buff = System.Text.Encoding.Default.GetBytes(FilePath); 
            return LTSMC.smc_download_parafile((ushort)_iCardNum, buff);

         }

        /// <summary>
        /// 设置到位模式
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="InpMode"></param>
        /// <param name="InpLogic"></param>
        /// <returns></returns>
        public static int SetAxisInp(int _iCardNum, int _iAxis, int InpMode, int InpLogic)
        {
            return LTSMC.smc_set_inp_mode((ushort)_iCardNum, (ushort)_iAxis, (ushort)InpMode, (ushort)InpLogic);
        }

        /// <summary>
        /// 获取当前到位模式
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="InpMode"></param>
        /// <param name="InpLogic"></param>
        /// <returns></returns>
        public static int GetAxisInp(int _iCardNum, int _iAxis, ref ushort InpMode, ref ushort InpLogic)
        {
            // InpMode and InpLogic are filled through ref by the card call, and its code is
            // returned.
            return LTSMC.smc_get_inp_mode((ushort)_iCardNum, (ushort)_iAxis, ref InpMode, ref InpLogic);
        }

        /// <summary>
        /// 微动
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <param name="_iDir"></param>
        /// <param name="_iSpeed"></param>
        /// <returns></returns>
        public static int JogMove(int _iCardNum, int _iAxis, int _iDir, int _iSpeed)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            ushort iDir = (ushort)_iDir;
            // Writes servo level 0 directly, without the read-first check used by SetServoEnable.
            // The start speed is half of _iSpeed by integer division, so 1001 gives a profile of
            // 500 to 1001. Only the move-start code is returned; the move is not waited on.
            LTSMC.smc_write_sevon_pin(iCardNum,iAxis, 0);//服务电机使能端
            LTSMC.smc_set_profile_unit(iCardNum, iAxis, _iSpeed / 2, _iSpeed, 0.1, 0.1, 0);
            return LTSMC.smc_vmove(iCardNum, iAxis, iDir);
        }

        /// <summary>
        /// 读取伺服使能
        /// </summary>
        /// <param name="_iCardNum"></param>
        /// <param name="_iAxis"></param>
        /// <returns></returns>
        public static int IsServonEnable(int _iCardNum, int _iAxis)
        {
            ushort iCardNum = (ushort)_iCardNum;
            ushort iAxis = (ushort)_iAxis;
            // Returns the raw pin level, the same value SetServoEnable compares against.
            return LTSMC.smc_read_sevon_pin(iCardNum, iAxis);
        }
        /// <summary>
        /// Maps card number to axis count. InitIOCard fills it from smc_get_total_axes and
        /// CloseIOCard empties it entirely.
        /// </summary>
        static Dictionary<ushort, uint> CardAndAxisNum = new Dictionary<ushort, uint>();
        /// <summary>
        /// 用于记录各输入信号(按卡号和位号)上一次的状态,从而判断上升沿
        /// </summary>
        static System.Collections.Concurrent.ConcurrentDictionary<int, Int16> _sOldInbitR = new System.Collections.Concurrent.ConcurrentDictionary<int, Int16>();
        /// <summary>
        /// 用于记录各输入信号(按卡号和位号)上一次的状态,从而判断下降沿
        /// </summary>
        static System.Collections.Concurrent.ConcurrentDictionary<int, Int16> _sOldInbitF = new System.Collections.Concurrent.ConcurrentDictionary<int, Int16>();
    }

    /// <summary>
    /// 运动控制卡状态信息
    /// </summary>
    public class MotionCardStatusInfo
    {
        /// <summary>
        /// 报警
        /// </summary>
        public int ALM { get; set; }
        /// <summary>
        /// 正限位
        /// </summary>
        public int ELP { get; set; }
        /// <summary>
        /// 负限位
        /// </summary>
        public int ELN { get; set; }
        /// <summary>
        /// 急停
        /// </summary>
        public int EMG { get; set; }
        /// <summary>
        /// 原点光电
        /// </summary>
        public int ORG { get; set; }
        /// <summary>
        /// 正软限位信号，高电平有效
        /// </summary>
        public int SLP { get; set; }
        /// <summary>
        /// 负软限位信号，高电平有效
        /// </summary>
        public int SLN { get; set; }
        /// <summary>
        /// 位置到达（0-运动中 1-完成运动）
        /// </summary>
        public int INP { get; set; }
        /// <summary>
        /// Z相计数
        /// </summary>
        public int EZ { get; set; }
    }

    /// <summary>
    /// 运动参数
    /// </summary>
    public class MotionParam
    {
        /// <summary>
        /// 最小速度
        /// </summary>
        public double MinVel { get; set; }
        /// <summary>
        /// 最大速度
        /// </summary>
        public double MaxVel { get; set; }
        /// <summary>
        /// 加速度
        /// </summary>
        public double TAcc { get; set; }
        /// <summary>
        /// 减速度
        /// </summary>
        public double TDec { get; set; }
        /// <summary>
        /// 停止速度
        /// </summary>
        public double StopVel { get; set; }
        /// <summary>
        /// S速度
        /// </summary>
        public double SPara { get; set; }
    }
}
