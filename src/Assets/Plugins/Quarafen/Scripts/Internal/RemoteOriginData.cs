/*
 * Carries one AdUnitInfo, set at construction and publicly reassignable afterwards.
 */
namespace Quarafen.Internal {
    public class RemoteOriginData {
        public AdUnitInfo adUnitInfo;

        public RemoteOriginData(AdUnitInfo adUnitInfo) {
            this.adUnitInfo = adUnitInfo;
        }
    }
}
