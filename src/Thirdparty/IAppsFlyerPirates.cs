/*
 * Declares an init step, plus setting and reading a partner string.
 */
namespace Thirdparty {
    public interface IAppsFlyerPirates {
        void init();
        void setPartner(string partner);
        string getPartner();
    }
}
