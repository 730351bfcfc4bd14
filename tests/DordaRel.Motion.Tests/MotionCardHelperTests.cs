/*
 * Runs MotionCardHelper against the in-memory LTSMC card and checks each feature by reading values
 * back through the same helper. xUnit builds a new class instance for every test, so the
 * constructor's close call runs before each one. The stub finishes point and line moves at once,
 * so those tests assert exact positions. Jog and continuous moves gain distance from elapsed
 * Stopwatch time, so those tests sleep and then compare with margins. Card state is static, which
 * is why the assembly attribute turns off parallel test runs.
 */
using System.IO;
using System.Threading;
using Xunit;

// 卡状态是静态的，测试逐个运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DordaRel.Motion.Tests
{
    /// <summary>
    /// 经 MotionCardHelper 在替身卡上运行的各项功能
    /// </summary>
    public class MotionCardHelperTests
    {
        /// <summary>
        /// Every call uses card 0; the stub creates a card's state the first time its number is
        /// used.
        /// </summary>
        const int Card = 0;

        public MotionCardHelperTests()
        {
            MotionCardHelper.CloseIOCard(Card);
        }

        [Fact]
        public void InitIOCard_ConnectsByIpAndCloseDisconnects()
        {
            Assert.NotEqual(0, MotionCardHelper.InitIOCard(Card, "not-an-ip"));
            Assert.False(MotionCardHelper.IsConnect);

            Assert.Equal(0, MotionCardHelper.InitIOCard(Card, "127.0.0.1"));
            Assert.True(MotionCardHelper.IsConnect);
            MotionCardHelper.CloseIOCard(Card);
            Assert.False(MotionCardHelper.IsConnect);
        }

        [Fact]
        public void GoZeroAxis_ServoOnHomesAndZeroesPositionAndEncoder()
        {
            // The home move alone would leave the stub's encoder at 777 + (0 − 3000) = −2223, so
            // the asserted 0 needs the encoder cleared apart from the move. The servo pin set to 1
            // here must read 0 after homing.
            MotionCardHelper.MoveAxisPoint(Card, 0, 1, 3000, new MotionParam { MaxVel = 10000 });
            MotionCardHelper.SetEncoder(Card, 0, 777);
            MotionCardHelper.SetServoEnable(Card, 0, 1);

            Assert.True(MotionCardHelper.GoZeroAxis(Card, 0, 1));
            Assert.Equal(0, MotionCardHelper.GetAxisPos(Card, 0));
            Assert.Equal(0, MotionCardHelper.GetEncoder(Card, 0));
            Assert.Equal(0, MotionCardHelper.IsServonEnable(Card, 0));

            // 每个轴的回零速度曲线起始速度不大于最大速度
            Assert.True(MotionCardHelper.GoZeroAxis(Card, 5, 1));
            MotionParam para;
            MotionCardHelper.GetAxisPara(Card, 5, out para);
            Assert.True(para.MinVel <= para.MaxVel);
        }

        [Fact]
        public void SetServoEnable_IsReadBack()
        {
            // The stub keeps the pin under the key "sevon_pin/3" and reads it back cast to short.
            MotionCardHelper.SetServoEnable(Card, 3, 1);
            Assert.Equal(1, MotionCardHelper.IsServonEnable(Card, 3));
            MotionCardHelper.SetServoEnable(Card, 3, 0);
            Assert.Equal(0, MotionCardHelper.IsServonEnable(Card, 3));
        }

        [Fact]
        public void MoveAxisPoint_AbsoluteThenRelative_AndMoveAxisByVelArrives()
        {
            MotionParam para = new MotionParam { MinVel = 500, MaxVel = 20000 };
            // posi_mode 1 is absolute and 0 is relative: moving to 1000 and then by +500 gives
            // 1500.
            MotionCardHelper.MoveAxisPoint(Card, 2, 1, 1000, para);
            MotionCardHelper.MoveAxisPoint(Card, 2, 0, 500, para);
            Assert.Equal(1500, MotionCardHelper.GetAxisPos(Card, 2));

            // Encoder and position both start at 0 after the close, and the stub moves them by the
            // same delta, so both read 5000.
            Assert.True(MotionCardHelper.MoveAxisByVel(Card, 2, 5000, 20000));
            Assert.Equal(5000, MotionCardHelper.GetAxisPos(Card, 2));
            Assert.Equal(5000, MotionCardHelper.GetEncoder(Card, 2));
        }

        [Fact]
        public void MoveAxis_RunsEachTypeAndRefusesAnUnknownOne()
        {
            MotionParam para = new MotionParam { MinVel = 500, MaxVel = 1000 };
            Assert.Equal(0, MotionCardHelper.MoveAxis(Card, 1, "Point", 1, 3000, 0, para));
            Assert.Equal(3000, MotionCardHelper.GetAxisPos(Card, 1));

            // Change keeps the sign of the running speed and sets it to 100000 pulses/s. In 100 ms
            // that covers about 10000 pulses, so checking for more than 3000 + 5000 leaves room
            // for timer jitter.
            Assert.Equal(0, MotionCardHelper.MoveAxis(Card, 1, "Continue", 1, 0, 0, para));
            Assert.Equal(0, MotionCardHelper.MoveAxis(Card, 1, "Change", 1, 0, 100000, para));
            Thread.Sleep(100);
            MotionCardHelper.DashStop(Card, 1);
            Assert.True(MotionCardHelper.GetAxisPos(Card, 1) > 3000 + 5000);

            // An unknown type gives -1. Axis 8 equals the stub's eight axes per card, so
            // smc_pmove_unit returns 1 and the helper passes it on.
            Assert.Equal(-1, MotionCardHelper.MoveAxis(Card, 1, "Jump", 1, 3000, 0, para));
            // 卡对运动指令返回的错误码交给调用者
            Assert.NotEqual(0, MotionCardHelper.MoveAxis(Card, 8, "Point", 1, 3000, 0, para));
        }

        [Fact]
        public void JogMove_RunsInItsDirectionUntilStopped()
        {
            // Direction 1 runs positive and 0 runs negative. Both axes keep running until stopped,
            // so CheckDone reads 0 while they move.
            MotionCardHelper.JogMove(Card, 2, 1, 20000);
            MotionCardHelper.JogMove(Card, 3, 0, 20000);
            Thread.Sleep(50);
            Assert.Equal(0, MotionCardHelper.CheckDone(Card, 2));
            MotionCardHelper.DashStop(Card, 2);
            double stopped = MotionCardHelper.GetAxisPos(Card, 2);
            Assert.True(stopped > 0);
            Assert.True(MotionCardHelper.GetAxisPos(Card, 3) < 0);

            // EmgStop must halt axis 3 as well. The stub adds distance only while Running is set,
            // so after the 20 ms sleep neither position may change.
            MotionCardHelper.EmgStop(Card);
            double stoppedNeg = MotionCardHelper.GetAxisPos(Card, 3);
            Thread.Sleep(20);
            Assert.Equal(stopped, MotionCardHelper.GetAxisPos(Card, 2));
            Assert.Equal(stoppedNeg, MotionCardHelper.GetAxisPos(Card, 3));
            Assert.Equal(1, MotionCardHelper.CheckDone(Card, 3));
        }

        [Fact]
        public void MoveLineAxis_ReachesTargetsAndRefusesBadArrays()
        {
            // The stub finishes the line move at once and records axes {0, 1} as the coordinate
            // system's axes.
            Assert.True(MotionCardHelper.MoveLineAxis(Card, new ushort[] { 0, 1 }, new double[] { 1000, 2000 }, 10000));
            Assert.Equal(1000, MotionCardHelper.GetAxisPos(Card, 0));
            Assert.Equal(2000, MotionCardHelper.GetAxisPos(Card, 1));

            // Arrays of different lengths are refused, and so is a list with a single axis.
            Assert.False(MotionCardHelper.MoveLineAxis(Card, new ushort[] { 0, 1 }, new double[] { 1000 }, 10000));
            Assert.False(MotionCardHelper.MoveLineAxis(Card, new ushort[] { 0 }, new double[] { 1000 }, 10000));
        }

        [Fact]
        public void MoveContinueLineAxis_ReachesTargets()
        {
            // Each continuous segment runs as soon as it is added, so the targets are reached
            // before the call returns.
            Assert.True(MotionCardHelper.MoveContinueLineAxis(Card, new ushort[] { 0, 1 }, new double[] { -400, 700 }, 10000));
            Assert.Equal(-400, MotionCardHelper.GetAxisPos(Card, 0));
            Assert.Equal(700, MotionCardHelper.GetAxisPos(Card, 1));
        }

        [Fact]
        public void MoveLineAxisByMutilPos_EndsAtLastPoint()
        {
            // The points pair up per index as (1000,500), (2000,1500) and (3000,2500), and the
            // axes end at the last pair.
            Assert.True(MotionCardHelper.MoveLineAxisByMutilPos(Card, new ushort[] { 0, 1 },
                new double[] { 1000, 2000, 3000 }, new double[] { 500, 1500, 2500 }, 10000));
            Assert.Equal(3000, MotionCardHelper.GetAxisPos(Card, 0));
            Assert.Equal(2500, MotionCardHelper.GetAxisPos(Card, 1));
        }

        [Fact]
        public void SetAxisPosAndSetEncoder_EachSetItsOwnValue()
        {
            // The stub's smc_set_position_unit changes only Position, so the encoder keeps −50.
            MotionCardHelper.SetEncoder(Card, 4, -50);
            MotionCardHelper.SetAxisPos(Card, 4, 1234);
            Assert.Equal(1234, MotionCardHelper.GetAxisPos(Card, 4));
            Assert.Equal(-50, MotionCardHelper.GetEncoder(Card, 4));
        }

        [Fact]
        public void Outputs_AreReadBackByBitAndByBoard()
        {
            // 0xA5 is 1010 0101; clearing bit 0 and setting bit 1 gives 1010 0110, which is 0xA6.
            MotionCardHelper.SetBoardOutput(Card, 0xA5);
            Assert.Equal(0xA5, MotionCardHelper.GetBoardOutput(Card));
            MotionCardHelper.SetOutput(Card, 0, 0);
            MotionCardHelper.SetOutput(Card, 1, 1);
            Assert.Equal(0, MotionCardHelper.GetOutput(Card, 0));
            Assert.Equal(1, MotionCardHelper.GetOutput(Card, 1));
            Assert.Equal(0xA6, MotionCardHelper.GetBoardOutput(Card));
        }

        [Fact]
        public void Inputs_FollowTheLoopbackAndEdgesAreSeenOnce()
        {
            // In the stub, inputs mirror outputs. This first poll records bit 6 as low, so the
            // next poll after the rise reports exactly one edge.
            MotionCardHelper.SetOutput(Card, 6, 0);
            MotionCardHelper.GetRisingEdge(Card, 6);
            MotionCardHelper.SetOutput(Card, 6, 1);
            Assert.Equal(1, MotionCardHelper.GetInput(Card, 6));
            // After the close the port starts at 0, so only bit 6 is set and the board reads 64.
            Assert.Equal(1 << 6, MotionCardHelper.GetBoardInput(Card));
            Assert.Equal(1, MotionCardHelper.GetRisingEdge(Card, 6));
            Assert.Equal(0, MotionCardHelper.GetRisingEdge(Card, 6));

            MotionCardHelper.GetFallingEdge(Card, 6);
            MotionCardHelper.SetOutput(Card, 6, 0);
            Assert.Equal(1, MotionCardHelper.GetFallingEdge(Card, 6));
            Assert.Equal(0, MotionCardHelper.GetFallingEdge(Card, 6));

            // 每个位各记上一次的状态，轮询其他位不产生假沿
            MotionCardHelper.SetOutput(Card, 10, 1);
            // Bit 10 is already high at this first poll, so no rising edge follows. The polls of
            // bit 11 in between must not overwrite bit 10's stored state.
            MotionCardHelper.GetRisingEdge(Card, 10);
            MotionCardHelper.GetRisingEdge(Card, 11);
            Assert.Equal(0, MotionCardHelper.GetRisingEdge(Card, 10));
            MotionCardHelper.GetFallingEdge(Card, 10);
            Assert.Equal(0, MotionCardHelper.GetFallingEdge(Card, 11));
        }

        [Fact]
        public void SetAxisPara_IsReadBackByGetAxisPara()
        {
            // The stub stores the five profile values and the S-curve value under separate keys,
            // and the helper must merge all six back.
            MotionCardHelper.SetAxisPara(Card, 5, new MotionParam { MinVel = 100, MaxVel = 9000, TAcc = 0.2, TDec = 0.3, StopVel = 50, SPara = 0.05 });
            MotionParam para;
            MotionCardHelper.GetAxisPara(Card, 5, out para);
            Assert.Equal(new[] { 100, 9000, 0.2, 0.3, 50, 0.05 }, new[] { para.MinVel, para.MaxVel, para.TAcc, para.TDec, para.StopVel, para.SPara });
        }

        [Fact]
        public void CheckDoneAndStatus_FollowTheMotion()
        {
            // Axis 0 ends at position 0, so when stopped its status carries the stub's ORG bit.
            // Jogging axis 1 keeps coordinate system 0 busy, because a single running axis makes
            // the multi-axis check return 0.
            MotionCardHelper.MoveLineAxis(Card, new ushort[] { 0, 1 }, new double[] { 0, 100 }, 10000);
            MotionCardHelper.JogMove(Card, 1, 1, 1000);
            Assert.Equal(0, MotionCardHelper.CheckDone(Card, 1));
            Assert.Equal(0, MotionCardHelper.ChecMutilkDone(Card, 0));
            Assert.Equal(0, MotionCardStatus(1).INP);

            MotionCardHelper.DashStop(Card, 1);
            Assert.Equal(1, MotionCardHelper.CheckDone(Card, 1));
            Assert.Equal(1, MotionCardHelper.ChecMutilkDone(Card, 0));
            // A stopped axis away from 0 returns 0x100 from the stub, giving INP 1 and ORG 0; axis
            // 0 at position 0 returns 0x110.
            Assert.Equal(1, MotionCardStatus(1).INP);
            Assert.Equal(0, MotionCardStatus(1).ORG);
            Assert.Equal(1, MotionCardStatus(0).ORG);
        }

        [Fact]
        public void ParseMotionCardStatusInfo_MapsEachBitAndSkipsBit5()
        {
            // 0x3DF sets bits 0–4 and 6–9, nine bits in all, and each of the nine flags reads 1.
            // Bit 5 alone sets none.
            MotionCardStatusInfo info = MotionCardHelper.ParseMotionCardStatusInfo(0x3DF);
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 }, new[] { info.ALM, info.ELP, info.ELN, info.EMG, info.ORG, info.SLP, info.SLN, info.INP, info.EZ });

            info = MotionCardHelper.ParseMotionCardStatusInfo(1u << 5);
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 }, new[] { info.ALM, info.ELP, info.ELN, info.EMG, info.ORG, info.SLP, info.SLN, info.INP, info.EZ });

            Assert.Equal(1, MotionCardHelper.ParseMotionCardStatusInfo(1u << 6).SLP);
            Assert.Equal(1, MotionCardHelper.ParseMotionCardStatusInfo(1u << 8).INP);
        }

        [Fact]
        public void CardSetup_SetsInpModeAndDownloadsAParameterFile()
        {
            // InpValid and InpHighValid must arrive as the enable and logic stored by
            // smc_set_inp_mode.
            Assert.True(MotionCardHelper.SetCardPara(Card, 2, new CardPara { InpValid = 1, InpHighValid = 1 }));
            ushort inpMode = 0, inpLogic = 0;
            MotionCardHelper.GetAxisInp(Card, 2, ref inpMode, ref inpLogic);
            Assert.Equal(1, inpMode);
            Assert.Equal(1, inpLogic);

            MotionCardHelper.SetAxisInp(Card, 2, 1, 0);
            MotionCardHelper.GetAxisInp(Card, 2, ref inpMode, ref inpLogic);
            Assert.Equal(0, inpLogic);

            // The stub returns 0 when it can read the file. After the file is deleted,
            // ReadAllBytes throws and the stub returns 1.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "[Axis0]");
            Assert.Equal(0, MotionCardHelper.WriteConfigToCard(Card, path));
            File.Delete(path);
            Assert.NotEqual(0, MotionCardHelper.WriteConfigToCard(Card, path));
        }

        /// <summary>
        /// Decodes the raw axis IO status word of one axis into named flags.
        /// </summary>
        static MotionCardStatusInfo MotionCardStatus(int axis)
        {
            return MotionCardHelper.ParseMotionCardStatusInfo(MotionCardHelper.CheckStatus(Card, axis));
        }
    }
}
