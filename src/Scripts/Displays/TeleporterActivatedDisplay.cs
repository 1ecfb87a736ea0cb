using UnityEngine;

// A display that lights when the player arrives at its teleporter and goes dark when they leave for another.
public abstract class TeleporterActivatedDisplay : ActivatedDisplay {
    [SerializeField]
    protected Teleporter m_teleporter;

    public virtual
    void OnEnable() {
        Teleporter.OnActivated += OnTeleporterActivated;
    }

    public virtual
    void OnDisable() {
        Teleporter.OnActivated -= OnTeleporterActivated;
    }

    //--------------------------------------------------------------------------
    protected void OnTeleporterActivated( Teleporter teleporter ) {
        if ( teleporter == m_teleporter ) {
            Activate();
        } else if ( isActive ) {
            Deactivate();
        }
    }
}
