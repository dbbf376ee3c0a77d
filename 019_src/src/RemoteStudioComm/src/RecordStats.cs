/*
 * Recording progress counters, marked [Serializable] so they can travel as bytes; duration is text
 * and capacity alone is 64-bit.
 */
using System;

namespace RemoteStudioComm
{
    //recording stats, as in MessageStruct
    [Serializable]
    public class RecordStats
    {
        public int frames;
        public int size;
        public int fps;
        public string duration;
        public int encrate;
        public Int64 capacity;
    }
}
