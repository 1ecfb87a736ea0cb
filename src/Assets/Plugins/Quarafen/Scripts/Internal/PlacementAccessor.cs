/*
 * Holds a placement together with two callbacks. It forwards ad-unit-ready and deactivation to
 * those callbacks only while the placement reference is non-null.
 */
using UnityEngine;
using Quarafen.Interface;

namespace Quarafen.Internal {
    /// <summary>
    /// A container to retrieve the Placement object and the callbacks of a requested AdUnit.
    /// </summary>
    public class PlacementAccessor 
    {
        public Placement placement;
        private AdUnitReadyHandler handleAdUnitReady;
        private GenericHandler deactivatePlacement;

        public PlacementAccessor(Placement placement, AdUnitReadyHandler readyHandler, GenericHandler deactivationHandler) {
            this.placement = placement;
            handleAdUnitReady = readyHandler;
            deactivatePlacement = deactivationHandler;
        }

        /// <summary>
        /// Reads through the placement, so this throws if placement is null. The two methods below
        /// guard against that case.
        /// </summary>
        public string placementId
        {
            get { return placement.placementId; }
        }

        public void HandleAdUnitReady(AdUnit adUnit)
        {
            // Setting placement to null turns both forwarders into no-ops. The delegates
            // themselves are invoked without a null check.
            if (placement != null)
            {
                handleAdUnitReady(adUnit);
            }
        }

        public void Deactivate()
        {
            if (placement != null)
            {
                deactivatePlacement();
            }
        }
    }
}
