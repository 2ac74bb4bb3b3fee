/*
 * Defines the capture device creation outcomes, valued 0 to 2, and the integer volume callback
 * that RecordForm subscribes to.
 */
namespace recoreder
{
    internal enum CaptureDeviceState
    {
        NoFoundDevice = 0,
        CreatedDeviceFail = 1,
        CreatedDeviceSuccess = 2
    }

    public delegate void VolumeChangedDelegate(int value);
}
