using System;



using System.Runtime.InteropServices;

namespace RemoteStudioComm
{
    public struct MessageStruct
    {
		//type of message
        public RemoteStudioCommand command;

		//true or false (used for startrecording, stoprecordingandsave without file or filename)
        public bool truefalse;

        //uploading, not-ready, or stopped
        public UploadState uploadstate;

        //recording stats
        int stats_frames; int stats_size; int stats_fps;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        byte[]  stats_duration; int stats_encrate; Int64 stats_capacity;
       
        //video frame
        public int video_width;
        public int video_height;
        public double video_fps;
        public uint video_interlace;
        public float video_level_l;
        public float video_level_r;
        public uint video_format;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 500000)]
        public byte[] video;
    }
}
