
/*
 * Polled wait that stays not ready until the Play Games provider reports a non-null authenticated
 * state or its deadline passes. It then flags whether the deadline was reached.
 */
namespace Platform.SocialStuff {
    public class GameServicesWaitWithTimeout : IWaitWithTimeout, ICoroutineInstruction {
        readonly System.DateTime _endTime;
        readonly GooglePlayGameServices _playServices;

        public GameServicesWaitWithTimeout(int timeOut, GooglePlayGameServices playServices) {
            // The deadline is fixed at construction from local time: 5000 ms means five seconds
            // after the object is created.
            _endTime = System.DateTime.Now.AddMilliseconds(timeOut);
            _playServices = playServices;
        }

        public bool timeout { get; set; }

        public bool ready {
            get {
                while (_endTime >= System.DateTime.Now && _playServices.authenticated == null) {
                    return false;
                }

                if (System.DateTime.Now > _endTime) {
                    this.timeout = true;
                }
                return true;
            }
        }
    }

}
