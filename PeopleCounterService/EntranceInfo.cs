namespace PeopleCounterService
{
    public class EntranceInfo
    {
        public byte[] currentFrame; // recent frame
        public int counter;            // number of people entered
        public int counterOut;
        public int camIndex;           // camera index
        public bool isCalc;            // is calculations enabled on this entrance
        public bool isWriteVideo;      // is video tapes will be written on this entrance


        public EntranceInfo()
        {
            // Null until a frame is stored, so readers must allow for null.
            currentFrame = null;
            counter = 0;
            counterOut = 0;
            // Counting and recording start on; camIndex keeps its default 0.
            isCalc = true;
            isWriteVideo = true;
        }
    }
}
