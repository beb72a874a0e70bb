// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in and marketplace), which
// MonoGame does not have. Not a rebuild of the service: the game is always unpaid (trial), the
// component does nothing, and the storage-device selector hands back the one local device at once.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// No marketplace is reached, so the game is never bought. Only a test's own call sets it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new SelectorResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        class SelectorResult : IAsyncResult
        {
            public SelectorResult(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
