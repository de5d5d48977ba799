/*
 * Registers the Android streaming-assets reader as the IStreamingAssetsStorage implementation in
 * the container.
 */
using Core;

namespace Platform.Storage {
    public class StreamingAssetsStorageServiceInitializer : IServiceInitializer {
        public void registerServices(IIoC ioc) {
            ioc.register<IStreamingAssetsStorage, StreamingAssetsStorageAndroid>();
        }
    }
}
