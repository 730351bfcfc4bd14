/*
 * Runs a fixed motion-card sequence: open the card by number and IP, home axis 0, move it, do a
 * two-axis line move, set an output, then close. Only a failed open stops the run, with exit code
 * 1; other results are just printed.
 */
using System;
using DordaRel.Motion;

namespace DordaRel.Motion.Example
{
    /// <summary>
    /// 示例：连接卡、回零、单轴和两轴插补运动、IO，再关闭卡
    /// 用法：dotnet run --project example [卡号] [IP]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // ushort.Parse throws on non-numeric or out-of-range text; without arguments, card 0
            // is used.
            ushort iCardNum = args.Length > 0 ? ushort.Parse(args[0]) : (ushort)0;
            string strIP = args.Length > 1 ? args[1] : "127.0.0.1";

            int rlt = MotionCardHelper.InitIOCard(iCardNum, strIP);
            if (rlt != 0)
            {
                Console.WriteLine("InitIOCard failed: " + rlt);
                return 1;
            }
            Console.WriteLine("InitIOCard: " + rlt);

            Console.WriteLine("GoZeroAxis(axis 0): " + MotionCardHelper.GoZeroAxis(iCardNum, 0, 1));

            Console.WriteLine("MoveAxisByVel(axis 0 -> 5000): " + MotionCardHelper.MoveAxisByVel(iCardNum, 0, 5000, 20000));
            Console.WriteLine("  axis 0 pos = " + MotionCardHelper.GetAxisPos(iCardNum, 0));

            // Axes and targets pair by index: axis 0 goes to 1000 and axis 1 goes to 2000.
            bool blLine = MotionCardHelper.MoveLineAxis(iCardNum, new ushort[] { 0, 1 }, new double[] { 1000, 2000 }, 10000);
            Console.WriteLine("MoveLineAxis(axis 0,1 -> 1000,2000): " + blLine);
            Console.WriteLine("  axis 0 pos = " + MotionCardHelper.GetAxisPos(iCardNum, 0) + ", axis 1 pos = " + MotionCardHelper.GetAxisPos(iCardNum, 1));

            MotionCardHelper.SetOutput(iCardNum, 3, 1);
            Console.WriteLine("SetOutput(bit 3, 1): GetOutput = " + MotionCardHelper.GetOutput(iCardNum, 3) + ", GetInput = " + MotionCardHelper.GetInput(iCardNum, 3));

            // Close runs even if earlier steps failed, since their results are only printed.
            Console.WriteLine("CloseIOCard: " + MotionCardHelper.CloseIOCard(iCardNum));
            return 0;
        }
    }
}
