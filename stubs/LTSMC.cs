// 替身：雷赛 SMC 网络运动控制卡的 LTSMC 调用层，按 MotionCard.cs 的调用写成的内存模拟卡，不打开任何连接。
// 接真实卡时，由厂家的 LTSMC 文件及其库取代本文件。
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

namespace DordaRel.Motion
{
    /// <summary>
    /// 运动控制卡调用层替身（1 单位 = 1 脉冲，返回 0 表示成功）
    /// </summary>
    public static class LTSMC
    {
        /// <summary>
        /// 每张卡的轴数
        /// </summary>
        const uint TotalAxes = 8;

        /// <summary>
        /// 模拟轴
        /// </summary>
        class Axis
        {
            public double Position;
            public double Encoder;
            public bool Running;
            /// <summary>
            /// 连续运动速度（带方向）
            /// </summary>
            public double Speed;
            public long Since;
        }

        /// <summary>
        /// 模拟卡
        /// </summary>
        class Card
        {
            public Dictionary<ushort, Axis> Axes = new Dictionary<ushort, Axis>();
            /// <summary>
            /// 各坐标系的插补轴
            /// </summary>
            public Dictionary<ushort, ushort[]> Crds = new Dictionary<ushort, ushort[]>();
            /// <summary>
            /// smc_set_* 写入的设置，键为“设置名/轴号或坐标系号”
            /// </summary>
            public Dictionary<string, double[]> Settings = new Dictionary<string, double[]>();
            /// <summary>
            /// 输出口 0（输入口回接到输出口）
            /// </summary>
            public uint Outport;
        }

        static readonly Dictionary<ushort, Card> Cards = new Dictionary<ushort, Card>();

        static Card GetCard(ushort CardNo)
        {
            Card card;
            if (!Cards.TryGetValue(CardNo, out card))
            {
                card = new Card();
                Cards[CardNo] = card;
            }
            return card;
        }

        /// <summary>
        /// 取轴，并把连续运动至今走过的距离计入位置和编码器
        /// </summary>
        static Axis GetAxis(ushort CardNo, ushort axis)
        {
            Card card = GetCard(CardNo);
            Axis a;
            if (!card.Axes.TryGetValue(axis, out a))
            {
                a = new Axis();
                card.Axes[axis] = a;
            }
            if (a.Running)
            {
                long now = Stopwatch.GetTimestamp();
                double dist = a.Speed * (now - a.Since) / Stopwatch.Frequency;
                a.Position += dist;
                a.Encoder += dist;
                a.Since = now;
            }
            return a;
        }

        /// <summary>
        /// 轴立即到达目标位置，位置和编码器变化相同
        /// </summary>
        static void MoveTo(Axis a, double target)
        {
            a.Running = false;
            a.Encoder += target - a.Position;
            a.Position = target;
        }

        /// <summary>
        /// 多轴直线插补，立即完成
        /// </summary>
        static short Line(ushort CardNo, ushort Crd, ushort AxisNum, ushort[] AxisList, double[] Pos, ushort posi_mode)
        {
            GetCard(CardNo).Crds[Crd] = AxisList;
            for (int i = 0; i < AxisNum; i++)
            {
                Axis a = GetAxis(CardNo, AxisList[i]);
                MoveTo(a, posi_mode == 1 ? Pos[i] : a.Position + Pos[i]);
            }
            return 0;
        }

        /// <summary>
        /// 坐标系的插补轴（未用过的坐标系没有轴）
        /// </summary>
        static ushort[] CrdAxes(ushort CardNo, ushort Crd)
        {
            ushort[] axes;
            return GetCard(CardNo).Crds.TryGetValue(Crd, out axes) ? axes : new ushort[0];
        }

        static short Store(ushort CardNo, string name, ushort index, params double[] values)
        {
            GetCard(CardNo).Settings[name + "/" + index] = values;
            return 0;
        }

        static double[] Load(ushort CardNo, string name, ushort index, int count)
        {
            double[] values;
            return GetCard(CardNo).Settings.TryGetValue(name + "/" + index, out values) ? values : new double[count];
        }

        #region 卡

        /// <summary>
        /// 打开卡，地址不是 IP 地址时返回错误码 1
        /// </summary>
        public static short smc_board_init(ushort CardNo, ushort type, string pconnectstring, uint dwBaudRate)
        {
            IPAddress address;
            if (!IPAddress.TryParse(pconnectstring, out address))
                return 1;
            GetCard(CardNo);
            return 0;
        }

        public static short smc_get_total_axes(ushort CardNo, ref uint TotalAxis)
        {
            TotalAxis = TotalAxes;
            return 0;
        }

        /// <summary>
        /// 关闭卡，丢弃其状态
        /// </summary>
        public static short smc_board_close(ushort CardNo)
        {
            Cards.Remove(CardNo);
            return 0;
        }

        /// <summary>
        /// 下载参数文件，文件可读时返回 0，否则返回错误码 1
        /// </summary>
        public static short smc_download_parafile(ushort CardNo, byte[] FileName)
        {
            string path = System.Text.Encoding.Default.GetString(FileName);
            try
            {
                System.IO.File.ReadAllBytes(path);
            }
            catch (System.Exception)
            {
                return 1;
            }
            return 0;
        }

        #endregion

        #region 轴设置

        public static short smc_set_profile_unit(ushort CardNo, ushort axis, double Min_Vel, double Max_Vel, double Tacc, double Tdec, double Stop_Vel)
        {
            return Store(CardNo, "profile_unit", axis, Min_Vel, Max_Vel, Tacc, Tdec, Stop_Vel);
        }

        public static short smc_get_profile_unit(ushort CardNo, ushort axis, ref double Min_Vel, ref double Max_Vel, ref double Tacc, ref double Tdec, ref double Stop_Vel)
        {
            double[] v = Load(CardNo, "profile_unit", axis, 5);
            Min_Vel = v[0];
            Max_Vel = v[1];
            Tacc = v[2];
            Tdec = v[3];
            Stop_Vel = v[4];
            return 0;
        }

        public static short smc_set_s_profile(ushort CardNo, ushort axis, ushort s_mode, double s_para)
        {
            return Store(CardNo, "s_profile", axis, s_para);
        }

        public static short smc_get_s_profile(ushort CardNo, ushort axis, ushort s_mode, ref double s_para)
        {
            s_para = Load(CardNo, "s_profile", axis, 1)[0];
            return 0;
        }

        public static short smc_write_sevon_pin(ushort CardNo, ushort axis, ushort on_off)
        {
            return Store(CardNo, "sevon_pin", axis, on_off);
        }

        public static short smc_read_sevon_pin(ushort CardNo, ushort axis)
        {
            return (short)Load(CardNo, "sevon_pin", axis, 1)[0];
        }

        public static short smc_set_inp_mode(ushort CardNo, ushort axis, ushort enable, ushort inp_logic)
        {
            return Store(CardNo, "inp_mode", axis, enable, inp_logic);
        }

        public static short smc_get_inp_mode(ushort CardNo, ushort axis, ref ushort enable, ref ushort inp_logic)
        {
            double[] v = Load(CardNo, "inp_mode", axis, 2);
            enable = (ushort)v[0];
            inp_logic = (ushort)v[1];
            return 0;
        }

        public static short smc_set_el_mode(ushort CardNo, ushort axis, ushort el_enable, ushort el_logic, ushort el_mode)
        {
            return Store(CardNo, "el_mode", axis, el_enable, el_logic, el_mode);
        }

        public static short smc_set_pulse_outmode(ushort CardNo, ushort axis, ushort outmode)
        {
            return Store(CardNo, "pulse_outmode", axis, outmode);
        }

        public static short smc_set_home_pin_logic(ushort CardNo, ushort axis, ushort org_logic, double filter)
        {
            return Store(CardNo, "home_pin_logic", axis, org_logic, filter);
        }

        public static short smc_set_homemode(ushort CardNo, ushort axis, ushort home_dir, double vel_mode, ushort mode, ushort pos_source)
        {
            return Store(CardNo, "homemode", axis, home_dir, vel_mode, mode, pos_source);
        }

        public static short smc_set_softlimit_unit(ushort CardNo, ushort axis, ushort enable, ushort source_sel, ushort SL_action, double N_limit, double P_limit)
        {
            return Store(CardNo, "softlimit_unit", axis, enable, source_sel, SL_action, N_limit, P_limit);
        }

        public static short smc_set_dstp_mode(ushort CardNo, ushort axis, ushort enable, ushort logic, uint time)
        {
            return Store(CardNo, "dstp_mode", axis, enable, logic, time);
        }

        public static short smc_set_counter_inmode(ushort CardNo, ushort axis, ushort mode)
        {
            return Store(CardNo, "counter_inmode", axis, mode);
        }

        public static short smc_set_ez_mode(ushort CardNo, ushort axis, ushort ez_logic, ushort ez_mode, double filter)
        {
            return Store(CardNo, "ez_mode", axis, ez_logic, ez_mode, filter);
        }

        public static short smc_set_alm_mode(ushort CardNo, ushort axis, ushort enable, ushort alm_logic, ushort alm_action)
        {
            return Store(CardNo, "alm_mode", axis, enable, alm_logic, alm_action);
        }

        public static short smc_set_axis_io_map(ushort CardNo, ushort axis, ushort IoType, ushort MapIoType, ushort MapIoIndex, double Filter)
        {
            return Store(CardNo, "axis_io_map" + IoType, axis, MapIoType, MapIoIndex, Filter);
        }

        public static short smc_set_emg_mode(ushort CardNo, ushort axis, ushort enable, ushort emg_logic)
        {
            return Store(CardNo, "emg_mode", axis, enable, emg_logic);
        }

        #endregion

        #region 单轴运动

        /// <summary>
        /// 定长运动，立即到达（1 绝对，其他相对）；轴号超出卡的轴数时返回错误码 1
        /// </summary>
        public static short smc_pmove_unit(ushort CardNo, ushort axis, double Dist, ushort posi_mode)
        {
            if (axis >= TotalAxes)
                return 1;
            Axis a = GetAxis(CardNo, axis);
            MoveTo(a, posi_mode == 1 ? Dist : a.Position + Dist);
            return 0;
        }

        /// <summary>
        /// 回原点，原点信号位于位置 0
        /// </summary>
        public static short smc_home_move(ushort CardNo, ushort axis)
        {
            MoveTo(GetAxis(CardNo, axis), 0);
            return 0;
        }

        /// <summary>
        /// 以最大速度连续运动，直到停止（1 正向，0 负向）
        /// </summary>
        public static short smc_vmove(ushort CardNo, ushort axis, ushort dir)
        {
            Axis a = GetAxis(CardNo, axis);
            double speed = Load(CardNo, "profile_unit", axis, 5)[1];
            a.Speed = dir == 1 ? speed : -speed;
            a.Since = Stopwatch.GetTimestamp();
            a.Running = true;
            return 0;
        }

        /// <summary>
        /// 从此刻起改变连续运动的速度
        /// </summary>
        public static short smc_change_speed(ushort CardNo, ushort axis, double New_Vel, double Taccdec)
        {
            // Taccdec is ignored and the new speed applies from this instant; the real card ramps
            // to New_Vel over the given time.
            Axis a = GetAxis(CardNo, axis);
            a.Speed = a.Speed < 0 ? -New_Vel : New_Vel;
            return 0;
        }

        /// <summary>
        /// stop_mode is ignored and the axis halts at once. On the real card, one mode decelerates
        /// to a stop and the other stops abruptly.
        /// </summary>
        public static short smc_stop(ushort CardNo, ushort axis, ushort stop_mode)
        {
            GetAxis(CardNo, axis).Running = false;
            return 0;
        }

        /// <summary>
        /// 停止卡上所有轴
        /// </summary>
        public static short smc_emg_stop(ushort CardNo)
        {
            foreach (ushort axis in GetCard(CardNo).Axes.Keys)
                smc_stop(CardNo, axis, 1);
            return 0;
        }

        #endregion

        #region 插补运动

        public static short smc_set_vector_profile_unit(ushort CardNo, ushort Crd, double Min_Vel, double Max_Vel, double Tacc, double Tdec, double Stop_Vel)
        {
            return Store(CardNo, "vector_profile_unit", Crd, Min_Vel, Max_Vel, Tacc, Tdec, Stop_Vel);
        }

        public static short smc_set_vector_s_profile(ushort CardNo, ushort Crd, ushort s_mode, double s_para)
        {
            return Store(CardNo, "vector_s_profile", Crd, s_para);
        }

        public static short smc_line_unit(ushort CardNo, ushort Crd, ushort AxisNum, ushort[] AxisList, double[] Dist, ushort posi_mode)
        {
            return Line(CardNo, Crd, AxisNum, AxisList, Dist, posi_mode);
        }

        public static short smc_conti_open_list(ushort CardNo, ushort Crd, ushort AxisNum, ushort[] AxisList)
        {
            GetCard(CardNo).Crds[Crd] = AxisList;
            return 0;
        }

        /// <summary>
        /// Does nothing in this stub, because smc_conti_line_unit has already run each segment as
        /// it was added. On the real card, queued segments only begin to move once the list is
        /// started.
        /// </summary>
        public static short smc_conti_start_list(ushort CardNo, ushort Crd)
        {
            return 0;
        }

        /// <summary>
        /// 连续插补段，按加入顺序立即执行
        /// </summary>
        public static short smc_conti_line_unit(ushort CardNo, ushort Crd, ushort AxisNum, ushort[] AxisList, double[] pPosList, ushort posi_mode, int mark)
        {
            return Line(CardNo, Crd, AxisNum, AxisList, pPosList, posi_mode);
        }

        public static short smc_conti_close_list(ushort CardNo, ushort Crd)
        {
            return 0;
        }

        /// <summary>
        /// The percentage is ignored here, so it never scales speed as the real card's
        /// continuous-interpolation override does.
        /// </summary>
        public static short smc_conti_change_speed_ratio(ushort CardNo, ushort Crd, double percent)
        {
            return 0;
        }

        public static short smc_conti_set_blend(ushort CardNo, ushort Crd, ushort enable)
        {
            return 0;
        }

        /// <summary>
        /// 连续插补状态（不模拟限位暂停 5）
        /// </summary>
        public static short smc_conti_get_run_state(ushort CardNo, ushort Crd)
        {
            return 0;
        }

        public static short smc_stop_multicoor(ushort CardNo, ushort Crd, ushort stop_mode)
        {
            foreach (ushort axis in CrdAxes(CardNo, Crd))
                smc_stop(CardNo, axis, stop_mode);
            return 0;
        }

        /// <summary>
        /// 坐标系运动中返回 0，停止返回 1
        /// </summary>
        public static short smc_check_done_multicoor(ushort CardNo, ushort Crd)
        {
            foreach (ushort axis in CrdAxes(CardNo, Crd))
            {
                if (smc_check_done(CardNo, axis) == 0)
                    return 0;
            }
            return 1;
        }

        #endregion

        #region 位置与状态

        public static short smc_get_position_unit(ushort CardNo, ushort axis, ref double pos)
        {
            pos = GetAxis(CardNo, axis).Position;
            return 0;
        }

        public static short smc_set_position_unit(ushort CardNo, ushort axis, double pos)
        {
            GetAxis(CardNo, axis).Position = pos;
            return 0;
        }

        public static int smc_get_encoder(ushort CardNo, ushort axis)
        {
            return (int)System.Math.Round(GetAxis(CardNo, axis).Encoder);
        }

        public static short smc_set_encoder(ushort CardNo, ushort axis, int encoder_value)
        {
            GetAxis(CardNo, axis).Encoder = encoder_value;
            return 0;
        }

        /// <summary>
        /// 轴运动中返回 0，停止返回 1
        /// </summary>
        public static short smc_check_done(ushort CardNo, ushort axis)
        {
            return (short)(GetAxis(CardNo, axis).Running ? 0 : 1);
        }

        /// <summary>
        /// 不模拟限位和故障，停止原因总是 0
        /// </summary>
        public static short smc_get_stop_reason(ushort CardNo, ushort axis, ref int StopReason)
        {
            StopReason = 0;
            return 0;
        }

        /// <summary>
        /// 轴 IO 状态：只有 bit4 ORG（停在位置 0）和 bit8 INP（停止）
        /// </summary>
        public static uint smc_axis_io_status(ushort CardNo, ushort axis)
        {
            Axis a = GetAxis(CardNo, axis);
            if (a.Running)
                return 0;
            return a.Position == 0 ? 0x110u : 0x100u;
        }

        #endregion

        #region IO

        public static short smc_write_outbit(ushort CardNo, ushort bitno, ushort on_off)
        {
            Card card = GetCard(CardNo);
            if (on_off == 0)
                card.Outport &= ~(1u << bitno);
            else
                card.Outport |= 1u << bitno;
            return 0;
        }

        public static short smc_read_outbit(ushort CardNo, ushort bitno)
        {
            return (short)((GetCard(CardNo).Outport >> bitno) & 1);
        }

        public static short smc_write_outport(ushort CardNo, ushort portno, uint outport_val)
        {
            GetCard(CardNo).Outport = outport_val;
            return 0;
        }

        public static uint smc_read_outport(ushort CardNo, ushort portno)
        {
            return GetCard(CardNo).Outport;
        }

        /// <summary>
        /// 输入位 n 回接输出位 n
        /// </summary>
        public static short smc_read_inbit(ushort CardNo, ushort bitno)
        {
            return smc_read_outbit(CardNo, bitno);
        }

        public static uint smc_read_inport(ushort CardNo, ushort portno)
        {
            return smc_read_outport(CardNo, portno);
        }

        #endregion
    }
}
