/*
 * Ties an ActivatedMachine to one Teleporter. While enabled, it listens to the static
 * Teleporter.OnActivated event and activates when its own teleporter fires. When any other
 * teleporter fires, it deactivates if it is active.
 */
using UnityEngine;

public abstract class TeleporterActivatedMachine : ActivatedMachine
{
    [SerializeField]
    protected Teleporter m_teleporter;

    virtual public void OnEnable()
    {
        Teleporter.OnActivated += OnTeleporterActivated;
    }

    virtual public void OnDisable()
    {
        Teleporter.OnActivated -= OnTeleporterActivated;
    }

    public Teleporter teleporter { get { return m_teleporter; } }

    protected void OnTeleporterActivated(Teleporter teleporter)
    {
        if (teleporter == m_teleporter)
        {
            Activate(true, 0.5f);
        }
        else if (isActive)
        {
            Deactivate(true, 0.5f);
        }
    }
}
