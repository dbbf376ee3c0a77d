// Stand-in for the Blackmagic camera watcher (the Bluetooth camera device is not here), written from
// BlackMagicSocketClient's calls: one watcher holding the device info of one camera.
namespace BlackMagicCamera
{
    public class BlackMagicCameraDeviceInfo
    {
    }

    public class BlackMagicCameraWatcher
    {
        private static readonly BlackMagicCameraWatcher instance = new BlackMagicCameraWatcher();
        private readonly BlackMagicCameraDeviceInfo deviceInfo = new BlackMagicCameraDeviceInfo();

        public static BlackMagicCameraWatcher GetInstance()
        {
            return instance;
        }

        public BlackMagicCameraDeviceInfo GetCameraDeviceInfo()
        {
            return deviceInfo;
        }
    }
}
