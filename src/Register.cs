/*
 * Holds one register's target task, index, length, clock, bus, schedule position and
 * end-of-configuration time, plus a bit array sized by its length.
 */
using System;

namespace TDMSLibrary2DSoC
{
    public class Register
    {
        public String targetedtask;
        public int Index;
        public int Length;
        public int ScheduleIndex;
        public float Clock;
        public int Bus;
        public float EndofConf;
        public int[] Bits;



        public Register(String targetedtask, int RegIndex, int RegLength, float RegClock, int RegBus, int ScheduleIndex, float RegEndofConf)
        {
            this.targetedtask = targetedtask;
            this.Index = RegIndex;
            this.Length = RegLength;
            this.Clock = RegClock;
            this.Bus = RegBus;
            this.ScheduleIndex = ScheduleIndex;
            this.EndofConf = RegEndofConf;
            // Bits holds RegLength entries, all 0. A negative RegLength throws when the array is
            // created.
            this.Bits = new int[RegLength];
            for (int i = 0; i < RegLength; i++)
            {
                Bits[i] = 0;
            }
        }


        /// <summary>
        /// Changes only Index; Bits and Length keep their values.
        /// </summary>
        public void setIndex(int RegIndex)
        {
            this.Index = RegIndex;
        }




    }
}
