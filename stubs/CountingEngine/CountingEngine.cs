// Stand-in for the counting engine of one entrance (the camera and the native people counting that
// feed PeopleCounterService); that engine is a device and is not rebuilt here. This one draws
// frames of a bar crossing the picture at the resolution the service asks for, counts one person
// in or out now and then, and hands both to the service four times a second. While counting is off
// for its entrance (SetIsCalc) its counts stay; while video is off (SetIsWriteVideo) it hands over
// counts only.
using System;
using System.Threading;

namespace PeopleCounterService
{
    public class CountingEngine
    {
        public const int CameraWidth = 320;
        public const int CameraHeight = 240;

        private readonly StatisticsServer server;
        private readonly int camIndex;
        private readonly Random random;
        private Thread thread;
        private volatile bool finished;
        private int counterIn, counterOut, position;

        public CountingEngine(StatisticsServer _server, int _camIndex)
        {
            server = _server;
            camIndex = _camIndex;
            random = new Random(_camIndex);
            server.RegisterGetCurrentCameraImageDelegate(new GetCurrentCameraImageDelegate(GetImage), camIndex);
        }

        public void Start()
        {
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            finished = true;
            thread.Join();
        }

        private void Run()
        {
            while (!finished)
            {
                if (server.GetIsCalc(camIndex))
                {
                    counterIn += random.Next(3) == 0 ? 1 : 0;
                    counterOut += random.Next(4) == 0 ? 1 : 0;
                }
                position++;
                int width = server.GetWidth(), height = server.GetHeight();
                byte[] frame = server.GetIsWriteVideo(camIndex) ? GetImage(width, height) : null;
                server.UpdateFrameAndCounter(frame, counterIn, counterOut, width, height, camIndex);
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// 24-bit BGR pixels, row by row; 0 by 0 gives the camera's own size
        /// </summary>
        public byte[] GetImage(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                width = CameraWidth;
                height = CameraHeight;
            }
            byte[] pixels = new byte[width * height * 3];
            int bar = position * 8 % width;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 3;
                    bool onBar = x >= bar && x < bar + width / 10;
                    pixels[i] = (byte)(onBar ? 255 : 60 * camIndex % 256);
                    pixels[i + 1] = (byte)(onBar ? 255 : y * 255 / height);
                    pixels[i + 2] = (byte)(onBar ? 255 : x * 255 / width);
                }
            }
            return pixels;
        }
    }
}
