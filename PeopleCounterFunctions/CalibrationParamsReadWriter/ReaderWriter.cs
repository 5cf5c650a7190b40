/*
 * Defines the contract for reading and writing named float calibration parameters for each camera,
 * with a closing call after a batch.
 */
namespace CalibrationParamsReadWriter
{
    public abstract class ReaderWriter
    {
        public abstract float ReadFloatParam(string paramName, int cameraIndex);

        public abstract void WriteFloatParam(string paramName, int cameraIndex, float paramValue);

        public abstract void EndReadWriting();
    };
}
